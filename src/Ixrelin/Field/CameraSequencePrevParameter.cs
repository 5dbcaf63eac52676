/*
 * Stores a camera sequence situation type and a min/max pair that start at -1 and 1; Initialize
 * restores the situation to None and the pair to those defaults.
 */
using UnityEngine;
using Ixrelin.App;
using Ixrelin.Field;
using Ixrelin.Renderer;
using Ixrelin.Common;
using Ixrelin.Loader;
using Ixrelin.DataSheet;

namespace Ixrelin.Field
{
    public class CameraSequencePrevParameter
    {
        public CameraSequence.SituationType situationType;
        public float dotMin = -1.0f;
        public float dotMax = 1.0f;

        public CameraSequencePrevParameter()
        {
        }

        public void Initialize()
        {
            situationType = CameraSequence.SituationType.None;
            dotMin = -1.0f;
            dotMax = 1.0f;
        }
    }
}
