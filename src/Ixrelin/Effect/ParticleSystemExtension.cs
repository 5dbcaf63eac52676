using UnityEngine;

namespace Ixrelin.Effect
{
    public static class ParticleSystemExtension
    {
        /// <summary>
        /// Makes the particle system emit from the surface of the mesh (a weapon's, say).
        /// </summary>
        public static void SetMeshEmitterShape(this ParticleSystem particleSystem, Mesh mesh)
        {
            ParticleSystem.ShapeModule shape = particleSystem.shape;
            shape.shapeType = ParticleSystemShapeType.Mesh;
            shape.mesh = mesh;
        }
    }
}
