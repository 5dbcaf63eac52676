using UnityEngine;

namespace Ixrelin.Effect
{
    /// <summary>
    /// Small helpers shared by the effect scripts and the menus.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Puts child under parent; a null parent moves it to the top. With worldPositionStays the
        /// child keeps its world pose, otherwise it keeps its local values.
        /// </summary>
        public static void SetParent(GameObject child, GameObject parent, bool worldPositionStays = true)
        {
            if (child == null)
            {
                return;
            }
            child.transform.SetParent(parent != null ? parent.transform : null, worldPositionStays);
        }

        /// <summary>
        /// The gradient's colour at time, each channel interpolated linearly between the keys on
        /// either side (keys sorted by time); before the first key and after the last the end key
        /// holds. Without keys the colour is opaque white.
        /// </summary>
        public static Color EvaluateInFloat(this Gradient gradient, float time)
        {
            GradientColorKey[] colorKeys = gradient.colorKeys;
            GradientAlphaKey[] alphaKeys = gradient.alphaKeys;
            Color color = Color.white;
            for (int i = 0; i < colorKeys.Length; i++)
            {
                if (time <= colorKeys[i].time || i == colorKeys.Length - 1)
                {
                    color = colorKeys[i].color;
                    if (0 < i && colorKeys[i - 1].time < time && time < colorKeys[i].time)
                    {
                        float rate = (time - colorKeys[i - 1].time) / (colorKeys[i].time - colorKeys[i - 1].time);
                        Color from = colorKeys[i - 1].color;
                        color = new Color(Mathf.Lerp(from.r, color.r, rate), Mathf.Lerp(from.g, color.g, rate), Mathf.Lerp(from.b, color.b, rate));
                    }
                    break;
                }
            }
            color.a = 1.0f;
            for (int i = 0; i < alphaKeys.Length; i++)
            {
                if (time <= alphaKeys[i].time || i == alphaKeys.Length - 1)
                {
                    color.a = alphaKeys[i].alpha;
                    if (0 < i && alphaKeys[i - 1].time < time && time < alphaKeys[i].time)
                    {
                        float rate = (time - alphaKeys[i - 1].time) / (alphaKeys[i].time - alphaKeys[i - 1].time);
                        color.a = Mathf.Lerp(alphaKeys[i - 1].alpha, alphaKeys[i].alpha, rate);
                    }
                    break;
                }
            }
            return color;
        }

        public static bool IsActive(GameObject go)
        {
            return go != null && go.activeInHierarchy;
        }

        public static void ConsoleLog(string output)
        {
            Ixrelin.Debug.Api.ConsoleLog(output);
        }

        /// <summary>
        /// Each component is random in [-1, 1).
        /// </summary>
        public static Vector3 GetRandomVector3()
        {
            Ixrelin.Common.Random random = Ixrelin.Common.Random.GetInstance();
            return new Vector3(random.GetSingleFloat() * 2.0f - 1.0f, random.GetSingleFloat() * 2.0f - 1.0f, random.GetSingleFloat() * 2.0f - 1.0f);
        }

        /// <summary>
        /// 1 up to m_Near from the effect camera, 0 from m_Far on, linear between. Without an
        /// effect camera the power is 1. The rate is the caller's elapsed rate; the falloff does
        /// not change over time.
        /// </summary>
        public static float CalcDistancePower(DistancePower power, Vector3 vPos, float rate)
        {
            Camera camera = EffectManager.Instance.EffectCamera;
            if (power == null || camera == null)
            {
                return 1.0f;
            }
            float distance = Vector3.Distance(camera.transform.position, vPos);
            if (distance <= power.m_Near)
            {
                return 1.0f;
            }
            if (power.m_Far <= distance)
            {
                return 0.0f;
            }
            return 1.0f - (distance - power.m_Near) / (power.m_Far - power.m_Near);
        }
    }
}
