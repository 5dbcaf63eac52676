/*
 * Managed view of a capsule-chain object whose data lives in native memory. The nested structs use
 * sequential layout so their fields line up with the native records, and fixed arrays declared
 * ByValArray are stored inline. Each getter copies one record from its pointer in the matching
 * pointer array into a new struct, so changes to the returned struct do not reach native memory.
 * When a pointer array is null, the counts report 0 and the getters return a default struct. An
 * index outside the array throws.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace Ixrelin.Motion
{
	/// <summary>
	/// Capsule-Chainの扱う対象.
	/// </summary>
	public class PhysicsCapsuleChainObject : PhysicsChainObject
	{
		#region Capsule-Chainの扱う頂点の情報群
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct VertexWork{
			/// <summary>
			/// Four floats stored inline. The same inline layout holds for every four-element array
			/// here.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public float[] position;
			
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public float[] oldPosition;
			
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public float[] velocity;
			
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public float[] force;
			
			public float weight;					// 個別重量
			public float forceWeight;				// 外力に対する重量
			public float windWeight;				// 風に対する重量
			public float collisionRadius;			// 衝突判定半径
			public float tension;					// 張力
			
			/// <summary>
			/// Holds an int exactly as stored in the native record.
			/// </summary>
			public int flag;
			
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public float[] boneOffset;				// ボーン原点からのオフセット
			
			public float windGravityCoefficient;	// 風と重力から受ける力の実効値
			
			public int nameIndex;
			public int parentNameIndex;
			public uint attributeFlags;
		};
		#endregion
		private IntPtr[] vertexWorkPtrList = null;
		#region Capsule-Chainの扱うカプセルの情報群
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct CapsuleWork{
			/// <summary>
			/// Indices of the two vertices at the capsule's ends.
			/// </summary>
			public int vertexIndex0;
			public int vertexIndex1;
			
			public float radius;
			public float length;
			public float lengthOffset;
			public int flag;
			public uint attributeFlags;
			
			/// <summary>
			/// Two shorts that together fill the space of one int.
			/// </summary>
			public short angleLimitationIndex;
			public short reserved;
		};
		#endregion
		private IntPtr[] capsuleWorkPtrList = null;

		#region 軌道の情報群
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct LaneWork{
			/// <summary>
			/// Sixteen floats stored inline.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public float[] initialRotation;
			
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public float[] frontVec;
			
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public float[] rotationAxis0;
			
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public float[] rotationAxis1;
			
			public int sameParentCapsuleIndex;
			
			public bool dontEnvelopeOperation;
			
			public short rotationAxisCount;
			
			public short[] rotationAxisLinkIndices;
			
			public float[] initialRotationAngles;

			public uint attributeFlags;	
		};
		#endregion
		private IntPtr[] laneWorkPtrList = null;

		public override void Init(PhysicsInstance instance, IntPtr ptr)
		{
			base.Init(instance, ptr);
		}
		
		public override PhysicsChainObjectType Type { get { return PhysicsChainObjectType.CapsuleChain; } }

		void LateUpdate()
		{
		}

		public int VertexCount
		{
			get
			{
				if (vertexWorkPtrList == null) return 0;
				return vertexWorkPtrList.Length;
			}
		}

		public int CapsuleCount
		{
			get
			{
				if (capsuleWorkPtrList == null) return 0;
				return capsuleWorkPtrList.Length;
			}
		}
		
		public VertexWork GetVertexWork(int index)
		{
			if (vertexWorkPtrList != null)
			{
				// Returns a copy of the native record.
				return (VertexWork)Marshal.PtrToStructure(vertexWorkPtrList[index], typeof(VertexWork));
			}
			return new VertexWork();
		}
		
		public CapsuleWork GetCapsuleWork(int index)
		{
			if (capsuleWorkPtrList != null)
			{
				return (CapsuleWork)Marshal.PtrToStructure(capsuleWorkPtrList[index], typeof(CapsuleWork));
			}
			return new CapsuleWork();
		}
		
		public LaneWork GetLaneWork(int index)
		{
			if (laneWorkPtrList != null)
			{
				return (LaneWork)Marshal.PtrToStructure(laneWorkPtrList[index], typeof(LaneWork));
			}
			return new LaneWork();
		}
	}
}
