using UnityEngine;

namespace Ixrelin
{
	namespace App
	{

			/// <summary>
			/// Android only: every call goes through JNI to Java classes that must be present in
			/// the build.
			/// </summary>
			public class AppNotification
			{
				public static void Clear()
				{
					using (AndroidJavaClass appnotifications = new AndroidJavaClass ("com.lanritix.ixrelin.NotificationApi")) {
						//クラスの関数
						appnotifications.CallStatic ("clearNotifications");
					}
					return;
				}
				static public void Notify (string title, string msg, int wait)
				{
					using (AndroidJavaClass appnotifications = new AndroidJavaClass ("com.lanritix.ixrelin.NotificationApi")) {
						appnotifications.CallStatic ("createNotification", title, msg, wait);
						//クラスの関数
					}
					
					return;
				}
				/// <summary>
				/// Chosen by area code in RegisterForNotifications; any unlisted area uses
				/// m_SenderId.
				/// </summary>
				static string m_SenderId = "YOUR_SENDER_ID";                // Enter your sender ID in the string.
				static string m_SenderIdNE = "YOUR_SENDER_ID_NE";           // Enter your sender ID in the string.
				static string m_SenderIdKR = "YOUR_SENDER_ID_KR";           // Enter your sender ID in the string.
				static string m_SenderIdTC = "YOUR_SENDER_ID_TC";           // Enter your sender ID in the string.
				/// <summary>
				/// Updates the registration result.
				/// </summary>
				private static void UpdateRegistration()
				{
					try
					{
						if (m_Activity == null)
							return;
						
						if (m_Activity.IsRegisteringCloudMessaging())
							return;
						
						string registrationId = m_Activity.GetCloudMessagingRegistrationId();
						// A null id leaves the token null; otherwise the token is the UTF-8 bytes
						// of the id string.
						if (registrationId != null)
							m_DeviceToken = System.Text.Encoding.UTF8.GetBytes(registrationId);
						m_RegistrationError = m_Activity.GetCloudMessagingError();
					}
					catch (System.Exception e)
					{
						m_RegistrationError = e.ToString();
					}
					
					m_Activity.Dispose();
					m_Activity = null;
				}
				
				/// <summary>
				/// Registers for notifications and obtains a device token.
				/// </summary>
				/// <remarks>
				/// The device token is required to send messages to a specific device.
				/// The device token can be retrieved using <see cref="deviceToken"/> and should be
				/// registered with the server application when it changes and when this method is called.
				/// </remarks>
				public static void RegisterForNotifications()
				{
					// Cleared first so results of an earlier registration never carry over into
					// this one.
					m_RegistrationError = null;
					m_DeviceToken = null;
					
					try
					{
						m_Activity = new ActivityWrapper();
						
						string tempSenderId;
						// A null or unknown area falls through to the default case.
						switch(Api.GetArea())
						{
						case "TC":
							tempSenderId = m_SenderIdTC;
							break;
						case "KR":
							tempSenderId = m_SenderIdKR;
							break;
						case "NE":
							tempSenderId = m_SenderIdNE;
							break;
						default:
							tempSenderId = m_SenderId;
							break;
						}
						m_Activity.RegisterCloudMessaging(tempSenderId);
					}
					catch (System.Exception e)
					{
						m_RegistrationError = e.ToString();
						
						// Released on failure so the getters report the error without polling.
						if (m_Activity != null)
						{
							m_Activity.Dispose();
							m_Activity = null;
						}
					}
				}
				/// <summary>
				/// Gets the registration error, if any.
				/// </summary>
				/// <value>
				/// The registration error description, or null if there is none.
				/// </value>
				public static string registrationError
				{
					// Reading this property may finish registration and release the activity.
					get {
						UpdateRegistration();
						return m_RegistrationError;
					}
				}
				
				/// <summary>
				/// Gets the device token required to send messages to this device.
				/// </summary>
				/// <value>
				/// The device token, or null if it is unavailable.
				/// </value>
				public static byte[] deviceToken
				{
					get {
						UpdateRegistration();
						return m_DeviceToken;
					}
				}

				private static string m_RegistrationError;
				private static byte[] m_DeviceToken;
				private static ActivityWrapper m_Activity;


				private class ActivityWrapper
				{
					public ActivityWrapper()
					{
						using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
						{
							// This assigns the wrapper's own m_Activity field, which hides the
							// outer static one of the same name.
							m_Activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
						}
					}
					
					/// <summary>
					/// The finalizer passes false, so the Java reference is released only by an
					/// explicit Dispose.
					/// </summary>
					~ActivityWrapper()
					{
						Dispose(false);
					}
					
					public void Dispose()
					{
						Dispose(true);
						System.GC.SuppressFinalize(this);
					}
					
					protected virtual void Dispose(bool disposing)
					{
						if (!m_Disposed)
						{
							if (disposing)
							{
								// Dispose of managed resources here
								if (m_Activity != null)
								{
									m_Activity.Dispose();
									m_Activity = null;
								}
							}
							
							m_Disposed = true;
						}
					}
					
					public void RegisterCloudMessaging(string senderId)
					{
						m_Activity.Call("registerCloudMessaging", senderId);
					}
					
					public bool IsRegisteringCloudMessaging()
					{
						return m_Activity.Call<bool>("isRegisteringCloudMessaging");
					}
					
					public string GetCloudMessagingError()
					{
						return m_Activity.Call<string>("getCloudMessagingError");
					}
					
					public string GetCloudMessagingRegistrationId()
					{
						return m_Activity.Call<string>("getCloudMessagingRegistrationId");
					}
					
					private AndroidJavaObject m_Activity;
					private bool m_Disposed;
				}
				static private System.Collections.Generic.Dictionary <string,int> qt;
				
			}
			
	}
}
