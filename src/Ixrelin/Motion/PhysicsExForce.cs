/*
 * Marks a force component as the ExForce kind; it adds no state of its own.
 */
using System;
using UnityEngine;

namespace Ixrelin.Motion
{
    public class PhysicsExForce : PhysicsForce
    {
        public override PhysicsForceType Type
        {
            get
            {
                return PhysicsForceType.ExForce;
            }
        }
    }
}
