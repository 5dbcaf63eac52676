/*
 * Static helpers that check and request Android runtime permissions by calling Java methods on
 * Unity's current activity. Each method gets the activity through UnityPlayer and calls one Java
 * method by name. Both Java references are released by the using blocks, even when the call
 * throws. The four string constants are the standard Android permission names to pass in.
 */
using UnityEngine;

namespace Ixrelin
{
	namespace App
	{

/// <summary>
/// Android用パーミッション.
/// </summary>
public class AppPermission {

	/// <summary>
	/// (内部)SDカードの書き込み許可.
	/// </summary>
	public const string ANDROID_WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
	/// <summary>
	/// (内部)電話の発信・通話の状態を取得する許可.
	/// </summary>
	public const string ANDROID_READ_PHONE_STATE       = "android.permission.READ_PHONE_STATE";
	/// <summary>
	/// (内部)アカウントの情報を取得する許可.
	/// </summary>
	public const string ANDROID_GET_ACCOUNTS           = "android.permission.GET_ACCOUNTS";
	/// <summary>
	/// (内部)マイク入力の許可.
	/// </summary>
	public const string ANDROID_RECORD_AUDIO           = "android.permission.RECORD_AUDIO";

	// Activity.checkSelfPermission
	public static bool CheckSelfAndroidPermission(string permission)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// The permission string is passed through unchanged, such as one of the ANDROID_
				// constants above.
				return activity.Call<bool>("checkSelfAndroidPermission", permission);
			}
		}
	}
	
	// Gets whether you should show UI with rationale before requesting a permission.
	public static bool ShouldShowRequestAndroidPermissionRationale(string permission)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				return activity.Call<bool>("shouldShowRequestAndroidPermissionRationale", permission);
			}
		}
	}
	
	// Requests permissions to be granted to this application
	public static bool RequestAndroidPermissions(params string[] permissions)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// The Java side receives one comma-joined string: RECORD_AUDIO and GET_ACCOUNTS
				// become "android.permission.RECORD_AUDIO,android.permission.GET_ACCOUNTS".
				return activity.Call<bool>("requestAndroidPermissions", string.Join(",", permissions));
			}
		}
	}
	
	// Whether permission requesting is in progress
	public static bool IsRequestingAndroidPermissions()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				return activity.Call<bool>("isRequestingAndroidPermissions");
			}
		}
	}
	
	// Gets whether permissions are granted (0 if true) 
	public static uint GetRequestAndroidPermissionsResult()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// The Java int is cast to uint without checking, so a return of -1 becomes
				// 4294967295; test for 0 rather than for a sign.
				return (uint)activity.Call<int>("getRequestAndroidPermissionsResult");
			}
		}
	}
}

	}
}
