/*
 * Opens a web view that posts account and device details to a support page when the component
 * starts. Start turns the user id into lower-case hex and signs it with a hash of an app string
 * plus that hex. It URL-encodes the graphics device fields with EncodeString, then posts the query
 * and shows the view above a scaled bottom margin.
 */
using UnityEngine;
using System.Text;
using Ixrelin.DataSheet;

public class ContactWebView : WebViewObject
{
    void Start ()
    {
        Init();

        var userIdNum = Ixrelin.Network.Api.GetUserId();             // ユーザーidをnumで取得
        var bytes = userIdNum.ToByteArray();                        // バイト列へ変換

        // バイト形式を１６進数形式の文字列に変換
        var buffer = new StringBuilder(bytes.Length * 2);
        // Each byte becomes exactly two lower-case hex digits, so byte 10 gives "0a" and the
        // string is twice as long as the byte array.
        for (var i = 0; i < bytes.Length; ++i)
        {
            buffer.AppendFormat("{0:x2}", bytes[i]);
        }
        var id = buffer.ToString();
       
        var appId = "YOUR_APP_ID"; // App独自の文字列

        var deviceName = UnityEngine.SystemInfo.graphicsDeviceName;
        var deviceVersion = UnityEngine.SystemInfo.graphicsDeviceVersion;
        var os = UnityEngine.SystemInfo.operatingSystem;
        var paramBuilder = new StringBuilder();
        paramBuilder.Append("accountid=");
        paramBuilder.Append(id);
        paramBuilder.Append("&screen=");
        paramBuilder.Append(Screen.width);
        paramBuilder.Append("x");
        paramBuilder.Append(Screen.height);
        paramBuilder.Append("&k=");
        // k hashes appId immediately followed by the hex id, with no separator between them.
        paramBuilder.Append(Ixrelin.App.Api.GetMd5FromString(appId + id));
        paramBuilder.Append("&dn=");
        paramBuilder.Append(EncodeString(deviceName));
        paramBuilder.Append("&dv=");
        paramBuilder.Append(EncodeString(deviceVersion));

        PostURL(Api.GetResidentString("URL-Question", "https://support.example/main.php?la=0&id=11421"), paramBuilder.ToString());
        // The bottom margin is 100 scaled by screen height over 1920 and rounded up, so a
        // 1920-high screen gets 100 and a 1080-high one gets 57 (56.25 rounded up).
        SetMargins(0, 0, 0, Mathf.CeilToInt((float)(150 - 50) * Screen.height / 1920.0f));
        SetVisibility(true);
    }
    // 参考: Network.EscapeString()変換が正しくないrため
    // Shift_JISではないためバイト列に直接する方法ではなく下記が適する
    static string EncodeString(string source)
     {
         var result = new StringBuilder();
         var bytes = Encoding.UTF8.GetBytes(source);
         // UTF-8 bytes keep letters, digits and -._~ as they are, turn a space into '+', and
         // escape every other byte as upper-case %XX, so "a é" becomes "a+%C3%A9".
         for (int i = 0; i < bytes.Length; ++i)
         {
             if (('0' <= bytes[i] && bytes[i] <= '9') ||
                 ('A' <= bytes[i] && bytes[i] <= 'Z') ||
                 ('a' <= bytes[i] && bytes[i] <= 'z') ||
                 ('-' == bytes[i]) ||
                 ('.' == bytes[i]) ||
                 ('_' == bytes[i]) ||
                 ('~' == bytes[i])) 
             {
                 result.Append((char)bytes[i]);
             }
             else if (' ' == bytes[i])
             {
                 result.Append('+');
             }
             else
             {
                 result.AppendFormat("%{0:X2}", bytes[i]);
             }
         }
         return result.ToString();
     }
 }
