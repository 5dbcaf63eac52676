/*
 * Declares P/Invoke entry points into the native library NativePlugin. They cover two value
 * functions, a group of physics calls that work on opaque IntPtr handles, and a device query. A
 * handle from createPhysicsInstance2 is passed back to the other physics calls, and the managed
 * side holds only the pointer. GetTargetDevice is the one managed wrapper, turning the native int
 * into TargetDevice.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixrelin.Common
{
    public class NativePlugin
    {
        [DllImport("NativePlugin")]
        public static extern IntPtr getCryKey2(uint value);

        [DllImport("NativePlugin")]
        public static extern uint getBattleScoreHash(int score, uint salt);

        #region Physics

        [DllImport("NativePlugin")]
        public static extern void removePhysicsBone(IntPtr data);

        [DllImport("NativePlugin")]
        public static extern void updatePhysicsBone(IntPtr data, float delta);

        [DllImport("NativePlugin")]
        public static extern void resetPhysicsBone(IntPtr data, float backSimulateTime);

        [DllImport("NativePlugin")]
        public static extern IntPtr createPhysicsInstance2(IntPtr skeleton, float baseScale, IntPtr raycast);

        /// <summary>
        /// Without MarshalAs, this bool return is marshalled as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("NativePlugin")]
        public static extern bool setupPhysicsInstance(IntPtr instance, IntPtr phb);

        [DllImport("NativePlugin")]
        public static extern void addPhysicsWind(IntPtr instance, float dirX, float dirY, float dirZ, int level, float ratio, float time);

        [DllImport("NativePlugin")]
        public static extern void resetPhysicsWind(IntPtr instance);

        [DllImport("NativePlugin")]
        public static extern void setLookAtPosition(IntPtr instance, float posX, float posY, float posZ);

        [DllImport("NativePlugin")]
        public static extern float getHipMoveDistance(IntPtr instance);

        [DllImport("NativePlugin")]
        public static extern int getInstanceCount(IntPtr instance);

        /// <summary>
        /// Returns a raw pointer rather than a string, so the caller must marshal the text itself.
        /// </summary>
        [DllImport("NativePlugin")]
        public static extern IntPtr getInstanceName(IntPtr instance, int index);

        [DllImport("NativePlugin")]
        public static extern void startInstance(IntPtr instance, int index);

        [DllImport("NativePlugin")]
        public static extern void stopInstance(IntPtr instance, int index);

        [DllImport("NativePlugin")]
        public static extern bool isInstanceRunning(IntPtr instance, int index);
        #endregion

        [DllImport("NativePlugin")]
        private static extern int getTargetDevice();

        [Serializable]
        public enum TargetDevice
        {
            /// <summary>
            /// The values must match the integers returned by the native getTargetDevice; -1 is the
            /// unknown case.
            /// </summary>
            Unknown = -1,
            //! Android, target CPU architecture is ARM.
            Android_Arm = 0,
            //! Android, target CPU architecture is x86.
            Android_x86 = 1,
            //! iOS, target CPU architecture is ARM.
            iOS = 2,
            //! Windows, target CPU architecture is 32 bit.
            Windows_32 = 3,
            //! Windows, target CPU architecture is 64 bit.
            Windows_64 = 4,
        }
        public static TargetDevice GetTargetDevice()
        {
            // The cast does no validation, so a native value outside the listed members passes
            // through as an unnamed TargetDevice.
            return (TargetDevice)NativePlugin.getTargetDevice();
        }

    }
}
