/*
 * A MonoBehaviour that holds a luminance value and a render control section type, and registers
 * itself in a static list while enabled. GetContainer sorts that list by control section type and
 * returns it, so callers see every enabled instance ordered by section.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{
    [ExecuteInEditMode]
    public class VeilingGlare : MonoBehaviour
    {
        [SerializeField]
        RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;

        [SerializeField]
        float luminance = 1.0f;

        static List<VeilingGlare> s_container = new List<VeilingGlare>();
        public static List<VeilingGlare> GetContainer()
        {
            // Sorts in place on each call, ascending by the enum's underlying value. The sort is
            // unstable, so instances with equal types can swap order, and the shared live list
            // itself is returned.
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

        public void SetLuminance(float luminance)
        {
            this.luminance = luminance;
        }
        public float GetLuminance()
        {
            return this.luminance;
        }
    }
}
