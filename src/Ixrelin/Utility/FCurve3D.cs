/*
 * Builds three AnimationCurves, one per axis, from keyed samples and evaluates them together as a
 * Vector3. The keys come either from parallel time and value arrays or from Vector4s whose w holds
 * the time.
 */
using UnityEngine;

namespace Ixrelin.Utility
{
    // AnimationCurveを使いやすくするためのヘルパー
    public class FCurve3D
    {

        private AnimationCurve x = new AnimationCurve();
        private AnimationCurve y = new AnimationCurve();
        private AnimationCurve z = new AnimationCurve();

        public FCurve3D(float[] time, Vector3[] value)
        {
            // Mismatched array lengths log a warning and leave all three curves without keys.
            if (time.Length != value.Length)
            {
                Ixrelin.ScriptApi.DebugInterface.ConsoleLogWarning("FCurve3D Error : timeとvalueで要素数が違う");
                return;
            }

            for (int i = 0; i < time.Length; ++i)
            {
                // AnimationCurve.AddKey does not add a key at a time that is already keyed, so for
                // a duplicate time the first sample is kept.
                x.AddKey(time[i], value[i].x);
                y.AddKey(time[i], value[i].y);
                z.AddKey(time[i], value[i].z);
            }
        }

        public FCurve3D(Vector4[] value)
        {
            for (int i = 0; i < value.Length; ++i)
            {
                x.AddKey(value[i].w, value[i].x);
                y.AddKey(value[i].w, value[i].y);
                z.AddKey(value[i].w, value[i].z);
            }
        }

        public Vector3 Evaluate(float time)
        {
            return new Vector3(
            x.Evaluate(time), y.Evaluate(time), z.Evaluate(time));
        }
    }
}
