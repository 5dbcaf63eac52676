/*
 * A MonoBehaviour that gives a wind level and wind directions derived from its transform's
 * rotation, tagged with a render control section type. Enabled instances register in a static
 * list, which GetContainer returns sorted by section type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{
    [ExecuteInEditMode]
    public class WindContext : MonoBehaviour
    {
        [SerializeField]
        RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;

        [SerializeField]
        float level = 3.0f;

        static List<WindContext> s_container = new List<WindContext>();
        public static List<WindContext> GetContainer()
        {
            // In-place, unstable ascending sort on the enum value. The returned list is the shared
            // one, so any change the caller makes is seen by every later reader.
            s_container.Sort((left, right) => left.GetControlSectionType() - right.GetControlSectionType());
            return s_container;
        }

        public void OnEnable()
        {
            s_container.Add(this);
        }
        public void OnDisable()
        {
            s_container.Remove(this);
        }

        public void SetControlSectionType(RenderContext.ControlSectionType controlSectionType)
        {
            this.controlSectionType = controlSectionType;
        }
        public RenderContext.ControlSectionType GetControlSectionType()
        {
            return this.controlSectionType;
        }

        public void SetLevel(float level)
        {
            this.level = level;
        }
        public float GetLevel()
        {
            return this.level;
        }

        public Vector3 GetDirection()
        {
            // Rotates the local forward axis into world space and renormalizes it to unit length;
            // with an identity rotation the result is (0,0,1).
            return (this.transform.rotation * Vector3.forward).normalized;
        }

        /// <summary>
        /// The other helpers rotate the back, left and down axes the same way, so they equal the
        /// negated forward, right and up axes.
        /// </summary>
        public Vector3 GetDirectionBack()
        {
            return (this.transform.rotation * Vector3.back).normalized;
        }

        public Vector3 GetDirectionLeft()
        {
            return (this.transform.rotation * Vector3.left).normalized;
        }

        public Vector3 GetDirectionDown()
        {
            return (this.transform.rotation * Vector3.down).normalized;
        }
    }
}
