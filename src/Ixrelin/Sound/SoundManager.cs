using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using Ixrelin.Loader;
using Ixrelin.Renderer;
using Ixrelin.App;
using Ixrelin.Field;

using UnityEngine;
using Object = UnityEngine.Object;
using CameraManager = Ixrelin.Renderer.CameraManager;

namespace Ixrelin.Sound
{
    public class SoundManager : System.IDisposable, IManager
    {
        #region // .NET Framework
        public enum SoundCategory
        {
            General = 0,
            Bgm,
            Voice,
            Gui,
            Field,
            Field_3D,

            Max,

            // 呼び出し側の別名 (2D は Field, 3D は Field_3D, ボイスは Voice)
            SoundCategory_2DEffect = Field,
            SoundCategory_3DEffect = Field_3D,
            DireSe = Field,
            BattleSE3d = Field_3D,
            CutVoice = Voice,
            Voice2d = Voice,
        }

        public class CreateSoundArg
        {
            public SoundCategory category;
            public int soundID;
            public float volume;
            public int transTimeMSec;
            public int offsetTimeMSec;
            public Transform bindTarget;
            public Vector3 position;
        }
        #endregion // .NET Framework

        #region // sounddriver
        public const int INVALID_BANK_ID = 0;
        public const int INVALID_SOUND_ID = 0;
        public const int COORDINATE_RH = 0;
        public const int COORDINATE_LH = 1;
        public const int SD_SOUND_LIMIT = 20;
        public const float SCALE_PITCH_FACTOR = 1.05946f;

        public const int MAX_BGM = 2;
        public const int MAX_FIELD = 6;
        public const int MAX_GUI = 4;
        public const int MAX_SOUND = 12;
        public const float MAX_FIELD_SOUND_DIS = 10f;

        // DLL を runtime からインポート
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_Create")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_Create")]
        #endif
        private static extern int SdSoundSystem_Create(string config);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_Release")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_Release")]
        #endif
        private static extern void SdSoundSystem_Release();
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_Suspend")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_Suspend")]
        #endif
        private static extern int SdSoundSystem_Suspend();
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_Resume")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_Resume")]
        #endif
        private static extern int SdSoundSystem_Resume();
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_StartTimerMSEC")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_StartTimerMSEC")]
        #endif
        private static extern void SdSoundSystem_StartTimerMSEC(int intervalTimeMSec, int priority);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_StartTimerVSYNC")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_StartTimerVSYNC")]
        #endif
        private static extern void SdSoundSystem_StartTimerVSYNC(int intervalTimeMSec, int priority);

        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_AddData")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_AddData")]
        #endif
        private static extern int SdSoundSystem_AddData(IntPtr akbFilePath);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_AddStreamDataFromPath")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_AddStreamDataFromPath")]
        #endif
        private static extern int SdSoundSystem_AddStreamDataFromPath(string scdpath);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_RemoveData")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_RemoveData")]
        #endif
        private static extern int SdSoundSystem_RemoveData(int bankID);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_RemoveDataArray")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_RemoveDataArray")]
        #endif
        private static extern int SdSoundSystem_RemoveDataArray(int[] bankIDs, int length);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_CreateSound")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_CreateSound")]
        #endif
        private static extern int SdSoundSystem_CreateSound(int bankID, int soundIndex);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_CreateLayoutSound")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_CreateLayoutSound")]
        #endif
        private static extern int SdSoundSystem_CreateLayoutSound(int bankID, int soundIndex);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_CreateSoundWithExternalID")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_CreateSoundWithExternalID")]
        #endif
        private static extern int SdSoundSystem_CreateSoundWithExternalID(int bankID, int soundIndex, int externalID);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_CreateLayoutSoundWithExternalID")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_CreateLayoutSoundWithExternalID")]
        #endif
        private static extern int SdSoundSystem_CreateLayoutSoundWithExternalID(int bankID, int soundIndex, int externalID);

        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_StopAllSounds")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_StopAllSounds")]
        #endif
        private static extern void SdSoundSystem_StopAllSounds(int transTimeMSec);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SetMasterVolume")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SetMasterVolume")]
        #endif
        private static extern int SdSoundSystem_SetMasterVolume(float masterVolume, int transTimeMSec);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_GetMasterVolume")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_GetMasterVolume")]
        #endif
        private static extern float SdSoundSystem_GetMasterVolume();
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SetSoundsLimit")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SetSoundsLimit")]
        #endif
        private static extern int SdSoundSystem_SetSoundsLimit(int limit);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_Start")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_Start")]
        #endif
        private static extern int SdSoundSystem_SoundCtrl_Start(int soundID, int offsetTimeMSec);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_Stop")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_Stop")]
        #endif
        private static extern void SdSoundSystem_SoundCtrl_Stop(int soundID, int transTimeMSec);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_IsExist")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_IsExist")]
        #endif
        private static extern int SdSoundSystem_SoundCtrl_IsExist(int soundID);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_IsLoop")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_IsLoop")]
        #endif
        private static extern int SdSoundSystem_SoundCtrl_IsLoop(int soundID);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_SetPause")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_SetPause")]
        #endif
        private static extern void SdSoundSystem_SoundCtrl_SetPause(int soundID, int pauseOn, int transTimeMSec);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_IsPaused")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_IsPaused")]
        #endif
        private static extern int SdSoundSystem_SoundCtrl_IsPaused(int soundID);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_SetVolume")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_SetVolume")]
        #endif
        private static extern void SdSoundSystem_SoundCtrl_SetVolume(int soundID, float volume, int transTimeMSec);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_GetVolume")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_GetVolume")]
        #endif
        private static extern float SdSoundSystem_SoundCtrl_GetVolume(int soundID);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_SetPitch")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_SetPitch")]
        #endif
        private static extern void SdSoundSystem_SoundCtrl_SetPitch(int soundID, float pitch, int transTimeMSec);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_SetPanning")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_SetPanning")]
        #endif
        private static extern void SdSoundSystem_SoundCtrl_SetPanning(int soundID, float panning, int transTimeMSec);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_SetPosition")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_SetPosition")]
        #endif
        private static extern void SdSoundSystem_SoundCtrl_SetPosition(int soundID, float x, float y, float z);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_GetPlayTime")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_GetPlayTime")]
        #endif
        private static extern int SdSoundSystem_SoundCtrl_GetPlayTime(int soundID);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_GetElapsedPlaybackTime")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_GetElapsedPlaybackTime")]
        #endif
        private static extern int SdSoundSystem_SoundCtrl_GetElapsedPlaybackTime(int soundID);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SoundCtrl_SetBypassEffect")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SoundCtrl_SetBypassEffect")]
        #endif
      private static extern void SdSoundSystem_SoundCtrl_SetBypassEffect(int soundID, bool bypass, int transTimeMSec);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_Layout_SetCoordinateType")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_Layout_SetCoordinateType")]
        #endif
      private static extern void SdSoundSystem_Layout_SetCoordinateType(int type);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_Layout_SetListener")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_Layout_SetListener")]
        #endif
        private static extern void SdSoundSystem_Layout_SetListener(float x, float y, float z, float dx, float dy, float dz, float ux, float uy, float uz);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_Layout_SetListenerRotation")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_Layout_SetListenerRotation")]
        #endif
        private static extern void SdSoundSystem_Layout_SetListenerRotation(float x, float y, float z, float rx, float ry, float rz);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_BankCtrl_IsLoop")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_BankCtrl_IsLoop")]
        #endif
      private static extern int SdSoundSystem_BankCtrl_IsLoop(int bankID, int soundID);

        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_CreateRandomSound")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_CreateRandomSound")]
        #endif
        private static extern int SdSoundSystem_CreateRandomSound(int bankID);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_CreateRandomSoundWithExternalID")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_CreateRandomSoundWithExternalID")]
        #endif
        private static extern int SdSoundSystem_CreateRandomSoundWithExternalID(int bankID, int externalID);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_CreateRandomLayoutSound")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_CreateRandomLayoutSound")]
        #endif
        private static extern int SdSoundSystem_CreateRandomLayoutSound(int bankID);
        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_CreateRandomLayoutSoundWithExternalID")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_CreateRandomLayoutSoundWithExternalID")]
        #endif
        private static extern int SdSoundSystem_CreateRandomLayoutSoundWithExternalID(int bankID, int externalID);

        #if UNITY_IPHONE && !UNITY_EDITOR
        // CRIWareLib.a を結合しているため
        [DllImport("__Internal",EntryPoint="SdSoundSystem_SetAssetManagerFromJava")]
        #elif UNITY_ANDROID
        [DllImport("sdlib_android",EntryPoint="SdSoundSystem_SetAssetManagerFromJava")]
        #endif
        private static extern int SdSoundSystem_SetAssetManagerFromJava(IntPtr assetMgr);

        private class SoundBankHandle
        {
            public int    m_bankID  = 0;
            public IntPtr m_scdBin  = IntPtr.Zero;

            public SoundBankHandle(IntPtr pBin, int id)
            {
                m_scdBin = pBin;
                m_bankID = id;
            }
        }

        public static bool SdSoundSystem_Util_IsOtherAudioPlaying()
        {
#if UNITY_ANDROID
            AndroidJavaClass cls = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
            AndroidJavaObject obj = cls.GetStatic<AndroidJavaObject>( "currentActivity" );
            AndroidJavaObject context = obj.Call<AndroidJavaObject>( "getApplicationContext" );
            AndroidJavaObject music = context.Call<AndroidJavaObject>( "getSystemService", "audio" );
            return music.Call<bool>( "isMusicActive" );
#else
            return false;
#endif
        }

        public static int Sd_Create(string config)
        {
            return SdSoundSystem_Create(config);
        }

        public static void Sd_Release()
        {
            SdSoundSystem_Release();
        }

        public static int Sd_Suspend()
        {
            return SdSoundSystem_Suspend();
        }

        public static int Sd_Resume()
        {
            return SdSoundSystem_Resume();
        }

        public static void Sd_StartTimerMSEC(int intervalTimeMSec, int priority)
        {
            SdSoundSystem_StartTimerMSEC(intervalTimeMSec, priority);
        }

        public static void Sd_StartTimerVSYNC(int intervalTimeMSec, int priority)
        {
            SdSoundSystem_StartTimerVSYNC(intervalTimeMSec, priority);
        }

        public static int Sd_AddData(IntPtr akbFilePath)
        {
            return SdSoundSystem_AddData(akbFilePath);
        }

        public static int Sd_AddStreamDataFromPath (string scdpath){
            return SdSoundSystem_AddStreamDataFromPath(scdpath);
        }

        public static int Sd_RemoveData(int bankID)
        {
            return SdSoundSystem_RemoveData(bankID);
        }

        public static int Sd_RemoveDataArray(int[] bankIDs)
        {
            return SdSoundSystem_RemoveDataArray(bankIDs, bankIDs.Length);
        }

        public static int Sd_CreateSound(int bankID, int soundIndex)
        {
            return SdSoundSystem_CreateSound(bankID, soundIndex);
        }

        public static int Sd_CreateRandomSound(int bankID)
        {
            return SdSoundSystem_CreateRandomSound(bankID);
        }

        public static int Sd_CreateLayoutSound(int bankID, int soundIndex)
        {
            return SdSoundSystem_CreateLayoutSound(bankID, soundIndex);
        }

        public static int Sd_CreateRandomLayoutSound(int bankID)
        {
            return SdSoundSystem_CreateRandomLayoutSound(bankID);
        }

        public static int Sd_CreateSoundWithExternalID(int bankID, int soundIndex, int externalID)
        {
            return SdSoundSystem_CreateSoundWithExternalID(bankID, soundIndex, externalID);
        }

        public static int Sd_CreateRandomSoundWithExternalID(int bankID, int externalID)
        {
            return SdSoundSystem_CreateRandomSoundWithExternalID(bankID, externalID);
        }

        public static int Sd_CreateLayoutSoundWithExternalID(int bankID, int soundIndex, int externalID)
        {
            return SdSoundSystem_CreateLayoutSoundWithExternalID(bankID, soundIndex, externalID);
        }

        public static int Sd_CreateRandomLayoutSoundWithExternalID(int bankID, int externalID)
        {
            return SdSoundSystem_CreateRandomLayoutSoundWithExternalID(bankID, externalID);
        }

        public static void Sd_StopAllSounds(int transTimeMSec)
        {
            SdSoundSystem_StopAllSounds(transTimeMSec);
        }

        public static int Sd_SetMasterVolume(float masterVolume, int transTimeMSec)
        {
            return SdSoundSystem_SetMasterVolume(masterVolume, transTimeMSec);
        }

        public static float Sd_GetMasterVolume()
        {
            return SdSoundSystem_GetMasterVolume();
        }

        public static int Sd_SetSoundsLimit(int limit)
        {
            return SdSoundSystem_SetSoundsLimit(limit);
        }

        public static int Sd_SoundCtrl_Start(int soundID, int offsetTimeMSec)
        {
            return SdSoundSystem_SoundCtrl_Start(soundID, offsetTimeMSec);
        }

        public static void Sd_SoundCtrl_Stop(int soundID, int transTimeMSec)
        {
            SdSoundSystem_SoundCtrl_Stop(soundID, transTimeMSec);
        }

        public static int Sd_SoundCtrl_IsExist(int soundID)
        {
            return SdSoundSystem_SoundCtrl_IsExist(soundID);
        }

        public static int Sd_SoundCtrl_IsLoop(int soundID)
        {
            return SdSoundSystem_SoundCtrl_IsLoop(soundID);
        }

        public static void Sd_SoundCtrl_SetPause(int soundID, int pauseOn, int transTimeMSec)
        {
            SdSoundSystem_SoundCtrl_SetPause(soundID, pauseOn, transTimeMSec);
        }

        public static int Sd_SoundCtrl_IsPaused(int soundID)
        {
            return SdSoundSystem_SoundCtrl_IsPaused(soundID);
        }

        public static void Sd_SoundCtrl_SetVolume(int soundID, float volume, int transTimeMSec)
        {
            SdSoundSystem_SoundCtrl_SetVolume(soundID, volume, transTimeMSec);
        }

        public static float Sd_SoundCtrl_GetVolume(int soundID)
        {
            return SdSoundSystem_SoundCtrl_GetVolume(soundID);
        }

        public static void Sd_SoundCtrl_SetPitch(int soundID, float pitch, int transTimeMSec)
        {
            SdSoundSystem_SoundCtrl_SetPitch(soundID, pitch, transTimeMSec);
        }

   public   static void Sd_SoundCtrl_SetBypassMaskEffect(int soundID, bool bypass)
        {
        }

   public   static void Sd_SoundCtrl_SetBypassEffect(int soundID, bool bypass, int transTimeMSec)
        {
            SdSoundSystem_SoundCtrl_SetBypassEffect(soundID, bypass, transTimeMSec);
        }

        public static void Sd_SoundCtrl_SetPanning(int soundID, float panning, int transTimeMSec)
        {
            SdSoundSystem_SoundCtrl_SetPanning(soundID, panning, transTimeMSec);
        }

        public static void Sd_SoundCtrl_SetPosition(int soundID, float x, float y, float z)
        {
            SdSoundSystem_SoundCtrl_SetPosition(soundID, x, y, z);
        }

        public static int Sd_SoundCtrl_GetPlayTime(int soundID)
        {
            return SdSoundSystem_SoundCtrl_GetPlayTime(soundID);
        }

        public static int Sd_SoundCtrl_GetElapsedPlaybackTime(int soundID)
        {
            return SdSoundSystem_SoundCtrl_GetElapsedPlaybackTime(soundID);
        }

        public static void Sd_Layout_SetCoordinateType(int type)
        {
            SdSoundSystem_Layout_SetCoordinateType(type);
        }

        public static void Sd_Layout_SetListener(float x, float y, float z, float dx, float dy, float dz, float ux, float uy, float uz)
        {
            SdSoundSystem_Layout_SetListener(x, y, z, dx, dy, dz, ux, uy, uz);
        }

        public static void Sd_Layout_SetListenerRotation(float x, float y, float z, float rx, float ry, float rz)
        {
            SdSoundSystem_Layout_SetListenerRotation(x, y, z, rx, ry, rz);
        }

        public static int Sd_BankCtrl_IsLoop(int bankID, int soundID)
        {
            return SdSoundSystem_BankCtrl_IsLoop(bankID, soundID);
        }

        public static bool Sd_IsOtherAudioPlaying()
        {
            return SdSoundSystem_Util_IsOtherAudioPlaying();
        }
        #endregion // sounddriver

        #region // Manager
        public string Name()
        {
            return "SoundManager";
        }

        public static string SND_SUFFIX_STR = "Snd__pack";

        // シングルトンなインスタンスを定義
        public static SoundManager Instance = new SoundManager();

        const float m_resumeOutAudioCheckSpan = 1.0f;

        private int                     m_iId = 0;
        private bool                    m_isInitialized = false;
        private GameObject              m_InstanceRoot = null;
        private int                     m_currentActiveSoundCound = 0;
        private bool                    m_resumeOutAudioCheck = false;
        private float                   m_resumeOutAudioCheckTimer = 0f;

        private Dictionary<string, Dictionary<string, SoundBankHandle> > m_resourceCollection = new Dictionary<string, Dictionary<string, SoundBankHandle> >();
        private Dictionary<string, SoundBankHandle>                      m_streamBankCollection = new Dictionary<string, SoundBankHandle>();

        private Dictionary<int, SoundObject>    m_soundObjectCollection  = new Dictionary<int, SoundObject>();
        private List<SoundObject>[]             m_soundObjectContainer   = new List<SoundObject>[(int)SoundCategory.Max];

        int[] m_activeSoundCount = new int[(int)SoundCategory.Max];
        int[] m_evacuatedSoundCount = new int[(int)SoundCategory.Max];
        float[] m_systemVolumeList = new float[(int)SoundCategory.Max];
        float[] m_customVolumeList = new float[(int)SoundCategory.Max];
        float[] m_resumeVolumeList = new float[(int)SoundCategory.Max];
        bool lobi_pause = false;
        bool app_pause = false;

        private HashSet<int>                    m_soundObjectStandbyList = new HashSet<int>();
        private float                           m_masterVolume = 1.0f;

        private string m_loadedRegionName = string.Empty;

        private List<string>					m_FootStepActorList = new List<string>();

		public SoundManager()
		{
			Field.BgManager.Instance.changeMapsetLoadResourceStartCallback += Api.LoadBgResource;
			Field.BgManager.Instance.changeMapsetUnloadResourceStartCallback += Api.UnLoadBgResource;
		}
        private string getUniqueId()
        {
            return (m_iId++).ToString();
        }

        private void resetUniqueId()
        {
            m_iId = 0;
        }
        public float MasterVolume
        {
            get { return m_masterVolume; }
        }

		public void SetMasterVolume(float masterVolume, int transTimeMSec)
        {
            Sd_SetMasterVolume(masterVolume, transTimeMSec);
            m_masterVolume = masterVolume;
        }


		public float GetVolumeByCategory(SoundCategory cat)
		{
			return (m_systemVolumeList[(int)cat] * m_customVolumeList[(int)cat] * m_resumeVolumeList[(int)cat]);
		}

        public string LoadedRegionName
        {
            get { return m_loadedRegionName; }
            set { m_loadedRegionName = value; }
        }

        public void AddFootStepActor(string actorName)
        {
            if( m_FootStepActorList.Contains( actorName ) != true ){
                m_FootStepActorList.Add( actorName );
            }
        }

        public void RemoveFootStepActor(string actorName)
        {
            if( m_FootStepActorList.Contains( actorName ) == true ){
                m_FootStepActorList.Remove( actorName );
            }
        }

        public int GetFootStepActorId(string actorName)
        {
            // 見つからなかったら、indexOf = -1
            return ( m_FootStepActorList.IndexOf( actorName ) + 1 );
        }

        public void Dispose ()
        {
			Ixrelin.Field.BgManager.Instance.changeMapsetLoadResourceStartCallback -= Api.LoadBgResource;
			Ixrelin.Field.BgManager.Instance.changeMapsetUnloadResourceStartCallback -= Api.UnLoadBgResource;
        }

        public GameObject InstanceRoot
        {
            get { return m_InstanceRoot; }
        }

        public void Init()
        {
            for (int i = 0; i < (int)SoundCategory.Max; ++i)
            {
                m_resumeVolumeList[i] = 1f;
            }
            if (Sd_IsOtherAudioPlaying())
            {
                m_resumeVolumeList[(int)SoundCategory.Bgm] = 0;
            }
            else
            {
                m_resumeVolumeList[(int)SoundCategory.Bgm] = 1f;
            }
            InitializePlugin();

            BgmManager.Instance.Init();

            for (int i = 0; i < (int)SoundCategory.Max; ++i)
            {
                m_soundObjectContainer[i] = new List<SoundObject>();

                m_systemVolumeList[i] = 1.0f;
                m_customVolumeList[i] = 1.0f;

                m_activeSoundCount[i] = 0;
                m_evacuatedSoundCount[i] = 0;

                SetVolumeByCategory((SoundCategory)i, 1.0f, 0, true);
                SetVolumeByCategory((SoundCategory)i, 1.0f, 0, false);
            }

            SetMasterVolume(m_masterVolume, 0);

            m_FootStepActorList.Clear();

            if(m_InstanceRoot == null)
            {
                m_InstanceRoot = new GameObject("__SndInstanceRoot");
            }
        }

        public void Final()
        {
        }

        public void Update()
        {
            BgmManager.Instance.Update();

            // 更新でリスナーの姿勢を反映させる
            SetListenerPose(CameraManager.GetInstance().GetViewCameraGameObject().transform);

            // 外部再生アプリへの切り替え確認
            if (m_resumeOutAudioCheck)
            {
                m_resumeOutAudioCheckTimer += App.Api.GetDeltaTime();

                if (m_resumeOutAudioCheckTimer >= m_resumeOutAudioCheckSpan)
                {
                    if (Sd_IsOtherAudioPlaying())
                    {
                        m_resumeVolumeList[(int)SoundCategory.Bgm] = 0;
                        SetVolumeByCategory(SoundCategory.Bgm, m_systemVolumeList[(int)SoundCategory.Bgm], 0, false);
                    }
                    else
                    {
                        m_resumeVolumeList[(int)SoundCategory.Bgm] = 1.0f;
                        SetVolumeByCategory(SoundCategory.Bgm, m_systemVolumeList[(int)SoundCategory.Bgm], Api.FIELDSOUND_FADE_TIME, false);
                    }

                    Sd_Resume();
                    m_resumeOutAudioCheck = false;
                    m_resumeOutAudioCheckTimer = 0;
                }
            }
        }

        public void UpdateEnd()
        {
            BgmManager.Instance.UpdateEnd();

            m_currentActiveSoundCound = 0;

            for(int category=0; category<(int)SoundCategory.Max; ++category)
            {
                int active     = 0;
                int evacuation = 0;
                List<SoundObject> soundObjectCollection = m_soundObjectContainer[category];
                for(int i=0; i<soundObjectCollection.Count; ++i)
                {
                    SoundObject soundObject = soundObjectCollection[i];

                    if(!soundObject.IsPaused){
                        ++active;
                    }

                    if(soundObject.IsEvaculated){
                        ++evacuation;
                    }
                }
                m_activeSoundCount[category]     = active;
                m_evacuatedSoundCount[category]  = evacuation;

                m_currentActiveSoundCound       += active;
            }

            // サウンド同時発音数が制限数を超過
            if(m_currentActiveSoundCound > MAX_SOUND)
            {
                if(m_activeSoundCount[(int)SoundCategory.Gui] > MAX_GUI)
                {
                    List<SoundObject> soundObjectCollection = m_soundObjectContainer[(int)SoundCategory.Gui];
                    for(int i=0; i<soundObjectCollection.Count; ++i)
                    {
                        SoundObject soundObject = soundObjectCollection[i];
                        if(!soundObject.IsPaused)
                        {
                            soundObject.MuteSound(true, 0);
                            break;
                        }
                    }
                }
                else if((m_activeSoundCount[(int)SoundCategory.Field] + m_activeSoundCount[(int)SoundCategory.Field_3D]) > MAX_FIELD)
                {
                }
            }

            // サウンド同時発音数が制限値より少ない時に隔離されたサウンドをアクティブにする
            else if(CurrentActiveSoundCount < MAX_SOUND)
            {
                // 隔離リストのサウンドが存在すれば再生する
                if(m_evacuatedSoundCount[(int)SoundCategory.Field] > 0)
                {
                    List<SoundObject> soundObjectCollection = m_soundObjectContainer[(int)SoundCategory.Field];
                    for(int i = soundObjectCollection.Count - 1; i >= 0; --i)
                    {
                        SoundObject soundObject = soundObjectCollection[i];
                        if(soundObject.IsEvaculated)
                        {
                            soundObject.MuteSound(false, 0);
                            break;
                        }
                    }
                }
                else if(m_evacuatedSoundCount[(int)SoundCategory.Field_3D] > 0)
                {
                    int soundType = (int)SoundCategory.Field_3D;
                    Vector3 cameraPos = CameraManager.GetInstance().GetViewCameraGameObject().transform.position;
                    float minDistance = float.MaxValue;
                    SoundObject nearestObj = null;

                    for ( int i = 0; i < m_soundObjectContainer[soundType].Count; i++ )
                    {
                        SoundObject soundObject = m_soundObjectContainer[soundType][i];
                        if(soundObject.IsEvaculated)
                        {
                            float distance = Vector3.Distance( soundObject.transform.position, cameraPos );
                            if (distance < minDistance)
                            {
                                nearestObj = soundObject;
                                minDistance = distance;
                            }
                        }
                    }

                    if(nearestObj != null)
                    {
                        nearestObj.MuteSound( false, 0 );
                    }
                }
                else if(m_evacuatedSoundCount[(int)SoundCategory.Gui] > 0)
                {
                    List<SoundObject> soundObjectCollection = m_soundObjectContainer[(int)SoundCategory.Gui];
                    for(int i = soundObjectCollection.Count - 1; i >= 0; --i)
                    {
                        SoundObject soundObject = soundObjectCollection[i];
                        if(soundObject.IsEvaculated)
                        {
                            soundObject.MuteSound(false, 0);
                            break;
                        }
                    }
                }
            }
        }

        public void LateUpdate()
        {
            BgmManager.Instance.LateUpdate();
        }

        public void LateUpdateEnd()
        {
            BgmManager.Instance.LateUpdateEnd();
        }

        public void OnLobiPause( bool pause ){
            lobi_pause = pause;
            OnPause( lobi_pause || app_pause );
        }

        public void OnAppPause( bool pause ){
            app_pause = pause;
            OnPause( lobi_pause || app_pause );
        }

        public void OnPause( bool pause ){

            if (pause)
            {
                Sd_Suspend();

                m_resumeVolumeList[(int)SoundCategory.Bgm] = 0;
                SetVolumeByCategory(SoundCategory.Bgm, m_systemVolumeList[(int)SoundCategory.Bgm], 0, false); 
            }
            else
            {
                // 外部再生チェック開始...
                m_resumeOutAudioCheck = true;
                m_resumeOutAudioCheckTimer = 0;
            } 
        }

        public void OnApplicationQuit(){

            Sd_StopAllSounds( 0 );

            DestoryAllSoundObject();

            UnLoadAllResource();

            FinalizePlugin();
        }

        private bool InitializePlugin()
        {
            if(m_isInitialized)
                return true;

            const string SE_SND_CONFIG = "";
            int result = 0;

            // Set Config
            result = Sd_Create(SE_SND_CONFIG);
            if(result < 0)
                return false;

            Sd_Layout_SetCoordinateType(COORDINATE_LH);

     #if UNITY_ANDROID
            AndroidJavaClass cls = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
            AndroidJavaObject obj = cls.GetStatic<AndroidJavaObject>( "currentActivity" );
            AndroidJavaObject assetmgr = obj.Call<AndroidJavaObject>( "getAssets" );
            SdSoundSystem_SetAssetManagerFromJava( assetmgr.GetRawObject() );
    #endif

            Sd_SetSoundsLimit(SD_SOUND_LIMIT);

            m_isInitialized = true;
            return true;
        }

        private void FinalizePlugin()
        {
            if(!m_isInitialized)
                return;

            Sd_Release();
            m_isInitialized = false;
        }
		#endregion // Manager

		#region //Resource Management
		public string[] GetResourceList()
		{
            string[] resourceArray = new string[m_resourceCollection.Count];
            m_resourceCollection.Keys.CopyTo(resourceArray, 0);

            return resourceArray;
		}

        public int GetResourceNum()
        {
            return m_resourceCollection.Count;
        }

        public uint LoadResource(string resourceName, string path, bool resident, bool stream)
        {
			if ( App.Api.IsSafeMode() || Db.Api.IsDisableSound() )
			{
				path = "Sound/Bgm/music_silence_01";
			}

			return Loader.Api.LoadSoundResource(resourceName, path, resident, stream, false, LoadResourceCallBack);
        }

        private void LoadResourceCallBack(string name, UnityEngine.Object resource, object tag)
        {
            if(m_resourceCollection.ContainsKey(name) == true) 
            {
                return;
            }
            
            if(resource == null){
                return;
            }
            TextAsset textAsset = resource as TextAsset;
            if(textAsset == null)
            {
                return;
            }

            Dictionary<string, SoundBankHandle> dicBankCollection = new Dictionary<string, SoundBankHandle>();
            m_resourceCollection.Add(name, dicBankCollection);

            SoundBankHandle handle = RegisterBank(name, ByteResourceComponent.CreateMarshalMemory(textAsset));
            if(handle != null)
            {
                dicBankCollection.Add(name, handle);
            }
        }

        public uint UnLoadResource(string resourceName)
        {
            if(m_resourceCollection.ContainsKey(resourceName) == false)
            {
                return 0;
            }
            return Loader.Api.UnloadSoundResource(resourceName, unloadResourceCallback);
        }

        private void unloadResourceCallback(string resourceName, UnityEngine.Object resource, object tag)
        {
            Dictionary<string, SoundBankHandle> bankCollection;
            if(m_resourceCollection.TryGetValue(resourceName, out bankCollection))
            {
                UnregisterBankList(bankCollection);
                m_resourceCollection.Remove(resourceName);
            }
        }

        public void UnLoadAllResource()
        {
            while(true)
            {
                Dictionary<string, Dictionary<string, SoundBankHandle> >.Enumerator resourceEnumerator = m_resourceCollection.GetEnumerator();
                if(!resourceEnumerator.MoveNext())
                    break;

                string resourceName = resourceEnumerator.Current.Key;
                UnLoadResource(resourceName);

                if(m_resourceCollection.ContainsKey(resourceName))
                {
                    m_resourceCollection.Remove(resourceName);
                }
            }
        }

        public uint LoadResourcePack(string packName, string path, bool resident, bool stream, bool blockload)
        {	
			if( !stream )
			{
				if ( App.Api.IsSafeMode() || Db.Api.IsDisableSound() )
				{
					path = "Sound/SilenceSnd__pack";
				}
			}

            return Loader.Api.LoadSoundResource(packName, path, resident, stream, blockload, LoadResourcePackCallBack);
        }

        private void LoadResourcePackCallBack(string name, UnityEngine.Object resource, object tag)
        {
            if(m_resourceCollection.ContainsKey(name) == true) 
            {
                return;
            }
            
            if(resource == null)
            {
                return;
            }

            GameObject gameObject = resource as GameObject;
            if(gameObject == null)
            {
                return;
            }

            ByteResourceComponent byteResourceComponent = gameObject.GetComponent<ByteResourceComponent>();
            if(byteResourceComponent == null)
            {
                return;
            }

            Dictionary<string, SoundBankHandle> bankCollection = new Dictionary<string, SoundBankHandle>(byteResourceComponent.GetResourceCount());
            m_resourceCollection.Add(name, bankCollection);
            for(int i=0; i<byteResourceComponent.GetResourceCount(); ++i)
            {
                string bankName = byteResourceComponent.GetResourceName(i);
                SoundBankHandle handle = RegisterBank(bankName, byteResourceComponent.GetResourceMarshal(i));
                if(handle != null)
                {
                    bankCollection.Add(bankName, handle);
                }
            }
        }

        private SoundBankHandle RegisterBank(string bankName, IntPtr scdBin)
        {
            int bankHandle = Sd_AddData(scdBin);
            if(bankHandle == SoundManager.INVALID_BANK_ID)
            {
                Marshal.FreeHGlobal(scdBin);
                return null;
            }

            return new SoundBankHandle(scdBin, bankHandle);
        }

        public void RegisterStreamBank(string resourceID)
        {
            if (m_streamBankCollection.ContainsKey(resourceID)) return;
            
            string scdpath = string.Empty;

            #if UNITY_IPHONE && !UNITY_EDITOR
                scdpath = App.Api.GetStreamingAssetsPath( resourceID + ".bytes");
            #elif UNITY_ANDROID
                scdpath   = resourceID + ".bytes";
            #endif
            
            if (File.Exists(scdpath))
            {
                int bankHandle = Sd_AddStreamDataFromPath(scdpath);

                m_streamBankCollection.Add (resourceID, new SoundBankHandle(IntPtr.Zero,bankHandle));
            }
        }

        private void UnregisterBank(SoundBankHandle handle)
        {
            if(handle.m_bankID != INVALID_BANK_ID)
            {
                Sd_RemoveData(handle.m_bankID);
            }

            if(handle.m_scdBin != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(handle.m_scdBin);
                handle.m_scdBin = IntPtr.Zero;
            }
        }

        private void UnregisterBankList(Dictionary<string, SoundBankHandle> bankCollection)
        {
            int[] bankIDs = new int[bankCollection.Count];
            int count = 0;
            Dictionary<string, SoundBankHandle>.Enumerator bankEnumerator = bankCollection.GetEnumerator();
            while(bankEnumerator.MoveNext())
            {
                bankIDs[count++] = bankEnumerator.Current.Value.m_bankID;
            }
            Sd_RemoveDataArray(bankIDs);

            Dictionary<string, SoundBankHandle>.Enumerator bankEnumerator2 = bankCollection.GetEnumerator();
            while(bankEnumerator2.MoveNext())
            {
                if(bankEnumerator2.Current.Value.m_scdBin != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(bankEnumerator2.Current.Value.m_scdBin);
                    bankEnumerator2.Current.Value.m_scdBin = IntPtr.Zero;
                }
            }
        }
		#endregion //Resourc Management

		#region // SoundCmp

        public int CurrentSoundCount
        {
            get { return m_soundObjectCollection.Count; }
        }

        public int CurrentActiveSoundCount
        {
            get { return m_currentActiveSoundCound; }
        }

        public IEnumerable<SoundObject> GetSoundByCategory(SoundCategory category)
        {
            return m_soundObjectContainer[(int)category];
        }

        public bool IsSoundResourceExist(string soundName, string resName)
        {
            if (string.IsNullOrEmpty(resName))
            {
                return false;
            }

            Dictionary<string, SoundBankHandle> bankCollection;
            if(!m_resourceCollection.TryGetValue(resName, out bankCollection))
            {
                return false;
            }

			if ( App.Api.IsSafeMode() || Db.Api.IsDisableSound() )
			{
				soundName = "se_silence";
			}

            return bankCollection.ContainsKey(soundName);
        }

        public int CreateSoundObject(SoundCategory category, string resName, string soundName, int soundIndex, float volume, int transTimeMSec, int offsetTimeMSec, Vector3 position, Transform bindTarget, bool maskEffect, int externalID, float pitch)
        {
			if ( App.Api.IsSafeMode() || Db.Api.IsDisableSound() )
			{
                soundName = "se_silence";
			}

            Dictionary<string, SoundBankHandle> bankCollection;
            if(!m_resourceCollection.TryGetValue(resName, out bankCollection))
            {
                return SoundManager.INVALID_SOUND_ID;
            }

            SoundBankHandle handle;
            if(!bankCollection.TryGetValue(soundName, out handle))
            {
                return SoundManager.INVALID_SOUND_ID;
            }

            int soundID = 0;
            if(soundIndex < 0)
            {
                if(externalID < 0)
                    soundID = (category == SoundCategory.Field_3D) ? Sd_CreateRandomLayoutSound(handle.m_bankID) : Sd_CreateRandomSound(handle.m_bankID);
                else
                    soundID = (category == SoundCategory.Field_3D) ? Sd_CreateRandomLayoutSoundWithExternalID(handle.m_bankID, externalID) : Sd_CreateRandomSoundWithExternalID(handle.m_bankID, externalID);
            }
            else
            {
                if(externalID < 0)
                    soundID = (category == SoundCategory.Field_3D) ? Sd_CreateLayoutSound(handle.m_bankID, soundIndex) : Sd_CreateSound(handle.m_bankID, soundIndex);
                else
                    soundID = (category == SoundCategory.Field_3D) ? Sd_CreateLayoutSoundWithExternalID(handle.m_bankID, soundIndex, externalID) : Sd_CreateSoundWithExternalID(handle.m_bankID, soundIndex, externalID);
            }

            if(soundID == SoundManager.INVALID_SOUND_ID)
            {
                return SoundManager.INVALID_SOUND_ID;
            }

            Sd_SoundCtrl_SetBypassEffect(soundID, maskEffect, 0);

            Sd_SoundCtrl_SetVolume(soundID, 0.0f, 0);

            if(pitch != 1.0f)
            {
                Sd_SoundCtrl_SetPitch(soundID, pitch, 0);
            }

            m_soundObjectStandbyList.Add(soundID);

            // インスタンス化してユニティの Hierarchy に登録
            CreateSoundArg arg = new CreateSoundArg();
            {
                arg.category     = category;
                arg.soundID      = soundID;
                arg.volume       = volume * GetVolumeByCategory(category);
                arg.transTimeMSec = transTimeMSec;
                arg.offsetTimeMSec = offsetTimeMSec;
                arg.bindTarget   = bindTarget;
                arg.position     = position;
            }

            App.GameInstanceManager.CreateInstanceArg cmdArg = new App.GameInstanceManager.CreateInstanceArg();
            {
                cmdArg.resource   = resName;
                cmdArg.callback    = createSoundCallback;
                cmdArg.callbacktag = arg;
            }

            App.Api.CreateSoundInstanceCommand(soundName + "_" + getUniqueId(), cmdArg);

            return soundID;
        }

        private void createSoundCallback(string name, UnityEngine.Object instance, object tag)
        {
            GameObject gameObject = instance as GameObject;
            CreateSoundArg arg    = tag as CreateSoundArg;

            SoundObject soundObj = gameObject.GetComponent<SoundObject>();
            if(soundObj == null)
            {
                soundObj = gameObject.AddComponent<SoundObject>();
            }

            m_soundObjectStandbyList.Remove(arg.soundID);

            {
                m_soundObjectCollection.Add(arg.soundID, soundObj);
                m_soundObjectContainer[(int)arg.category].Add(soundObj);

                soundObj.Init(arg);
                soundObj.PlaySound(arg.volume, arg.transTimeMSec, arg.offsetTimeMSec);
            }
        }

        public void DestroySoundObject(int soundHandle)
        {
            if(soundHandle == SoundManager.INVALID_SOUND_ID)
                return;

            SoundObject soundObj;
            if(!m_soundObjectCollection.TryGetValue(soundHandle, out soundObj))
            {
                return;
            }

            m_soundObjectCollection.Remove(soundHandle);
            m_soundObjectContainer[(int)soundObj.Category].Remove(soundObj);

            App.GameInstanceManager.RemoveInstanceArg arg = new App.GameInstanceManager.RemoveInstanceArg();

            App.Api.RemoveSoundInstanceCommand(soundObj.gameObject.name, arg);
        }

        public void DestoryAllSoundObject()
        {
            while(true)
            {
                Dictionary<int, SoundObject>.Enumerator soundObjEnumerator = m_soundObjectCollection.GetEnumerator();
                if(!soundObjEnumerator.MoveNext())
                    break;

                int handle = soundObjEnumerator.Current.Key;
                DestroySoundObject(handle);

                if(m_soundObjectCollection.ContainsKey(handle))
                {
                    m_soundObjectCollection.Remove(handle);
                }
            }
        }

        public void StopSound(int soundHandle, int transTimeMSec)
        {
            SoundObject soundObj;
            if(m_soundObjectCollection.TryGetValue(soundHandle, out soundObj))
            {
                soundObj.StopSound(transTimeMSec);
            }
            else if(m_soundObjectStandbyList.Contains(soundHandle))
            {
                Sd_SoundCtrl_Stop(soundHandle, transTimeMSec);
            }
        }

        public bool IsSoundExist(int soundHandle)
        {
            if(soundHandle == SoundManager.INVALID_SOUND_ID)
                return false;

            return m_soundObjectCollection.ContainsKey(soundHandle);
        }

        public bool IsSoundLoop(int soundHandle)
        {
            SoundObject soundObj;
            if(!m_soundObjectCollection.TryGetValue(soundHandle, out soundObj))
            {
                return false;
            }

            return soundObj.IsLoop;
        }

        public bool IsSound3D(int soundHandle)
        {
            SoundObject soundObj;
            if(!m_soundObjectCollection.TryGetValue(soundHandle, out soundObj))
            {
                return false;
            }

            return soundObj.Is3DSound;
        }

        public bool IsPaused(int soundHandle)
        {
            SoundObject soundObj;
            if(!m_soundObjectCollection.TryGetValue(soundHandle, out soundObj))
            {
                return false;
            }

            return soundObj.IsPaused;
        }

        public void PauseSound(int soundHandle, bool bPauseOn, int transTimeMSec)
        {
            SoundObject soundObj;
            if(!m_soundObjectCollection.TryGetValue(soundHandle, out soundObj))
            {
                return;
            }

            soundObj.PauseSound(bPauseOn, transTimeMSec);
        }

        public void SetVolume(int soundHandle, float volume, int transTimeMSec)
        {
            SoundObject soundObj;
            if(!m_soundObjectCollection.TryGetValue(soundHandle, out soundObj))
            {
                return;
            }

            float customVolume = m_customVolumeList[(int)soundObj.Category];
            float resumeVolume = m_resumeVolumeList[(int)soundObj.Category];

            soundObj.SetVolume(volume * customVolume * resumeVolume, transTimeMSec);
        }

        public void SetListenerPose(Transform transform)
        {
            Sd_Layout_SetListenerRotation(transform.position.x, transform.position.y, transform.position.z, transform.eulerAngles.x * Mathf.Deg2Rad, transform.eulerAngles.y * Mathf.Deg2Rad, transform.eulerAngles.z * Mathf.Deg2Rad);
        }

        public int GetPlayTime(int soundHandle)
        {
             return Sd_SoundCtrl_GetPlayTime(soundHandle);
        }

        public int GetElapsedPlayBackTime(int soundHandle)
        {
             return Sd_SoundCtrl_GetElapsedPlaybackTime(soundHandle);
        }
        public void SetSoundEffect(int soundHandle, bool effectOn, int transTimeMSec)
        {
            SoundObject soundObj;
            if(m_soundObjectCollection.TryGetValue(soundHandle, out soundObj))
            {
                Sd_SoundCtrl_SetBypassEffect(soundHandle, effectOn, transTimeMSec);
            }
        }

        public void SetSoundPitch(int soundHandle, float pitch, int transTimeMSec)
        {
            SoundObject soundObj;
            if(m_soundObjectCollection.TryGetValue(soundHandle, out soundObj))
            {
                Sd_SoundCtrl_SetPitch( soundHandle, pitch, transTimeMSec);
            }
        }

        public void PauseByCategory(SoundCategory category, bool bPauseOn, int transTimeMSec)
        {
            List<SoundObject> soundObjectCollection = m_soundObjectContainer[(int)category];
            if(soundObjectCollection != null)
            {
                List<SoundObject>.Enumerator soundEnumerator = soundObjectCollection.GetEnumerator();
                while(soundEnumerator.MoveNext())
                {
                    soundEnumerator.Current.PauseSound(bPauseOn, transTimeMSec);
                }
            }
        }

        public void SetVolumeByCategory(SoundCategory category, float volume, int transTimeMSec, bool bPlayerCustom)
        {
            if(bPlayerCustom)
            {
                m_customVolumeList[(int)category] = volume;
            }
            else
            {
                m_systemVolumeList[(int)category] = volume;
            }

            List<SoundObject> soundObjectCollection = m_soundObjectContainer[(int)category];
            if(soundObjectCollection != null)
            {
                List<SoundObject>.Enumerator soundEnumerator = soundObjectCollection.GetEnumerator();
                while(soundEnumerator.MoveNext())
                {
                    soundEnumerator.Current.SetVolume(GetVolumeByCategory(category), transTimeMSec);
                }
            }
        }
        #endregion // SoundCmd
    }
}
