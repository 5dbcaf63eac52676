using UnityEngine;
using System.Runtime.InteropServices;


#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
namespace Ixrelin{
#endif
	namespace Motion
	{

		#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
		[StructLayout(LayoutKind.Sequential, Pack=16, Size=64)]
		#else
		[StructLayout(LayoutKind.Sequential, Pack=4, Size=96)]
		#endif
		public struct ChainObjectVertexWork
		{
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=4)]
			public float[] position;
			
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=4)]
			public float[] oldPosition;
			
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=4)]
			public float[] velocity;
			
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=4)]
			public float[] force;
			
			public float weight;
			public float forceWeight;
			public float windWeight;
			public float collisionRadius;
			
			public float tension;
			
			public int flag;
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=4)]
			public float[] boneOffset;
			
			public float windGravityCoefficient;
            public uint attributeFlags;
			
			public float distance;
			public short angleLimitationIndex;
			
			public short parentVertexIndex;
			
			public enum AttributeFlags
			{
				 UseBoneOffset = 0,		// ボーンオフセットを使う立ち上がり
				 AngleLimitation  , 	// 角度制限を処理する立ち上がり
				 VirtualVertex    , 	// 仮想バーテックス（何かの対象ではない）の立ち上がり
                 FixedLength      , 	// ビン角と結びつける先がないとき( VirtualVertexにはtrueはない )
                 PinConstraint    ,		// ビン角に結びつけられているとき( VirtualVertexにはtrueはない )
                 HideDebugDrawing ,		// 可視化オブジェクトでは表示をしない
                 SelectedDrawing  ,		// 可視化オブジェクトで強調表示
			}
		}

		#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
		[StructLayout(LayoutKind.Sequential, Pack=16, Size=64)]
		#else
		[StructLayout(LayoutKind.Sequential, Pack=4, Size=112)]
		#endif
		public struct ChainObjectLaneWork
		{
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=16)]
			public float[] initialRotation;
			
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=4)]
			public float[] frontVec;
			
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=4)]
			public float[] rotationAxis0;
			
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=4)]
			public float[] rotationAxis1;
			
			public int nameIndex;
			public int parentNameIndex;
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=4)]
			public short[] rotationAxisLinkIndices;
			
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=4)]
			public float[] initialRotationAngles;
			public float length;
			
			public short rotationAxisCount;
			public bool normalizedScaling;
			
			public uint attributeFlags;
		}
	}

#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
}
#endif
