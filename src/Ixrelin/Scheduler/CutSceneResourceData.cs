/*
 * Holds a cut scene's actors and blocks of clips as Unity assets and answers the queries the
 * player needs before playback. Clone makes an independent copy by instantiating every actor,
 * block and clip. It rebuilds clip-to-clip targets so they point at the copied clips instead of
 * the originals. The copy shares the BlockInstances array, which OnEnable builds as a chain
 * linking each block to the next. GetMapsetNameList and GetPackPathList scan clips by type, and
 * Dispose destroys the instantiated objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public class CutSceneResourceData : ScriptableObject, IDisposable
	{
		public ScheduleActor[] Actors;
		public Block[] Blocks;
		internal BlockInstance[] BlockInstances;
		public CutSceneResourceData()
		{
		}
		void OnEnable()
		{
			if(null != Blocks)
			{
				BlockInstances = new BlockInstance[Blocks.Length];
				// Entry i links block i to i + 1, and the last entry gets -1 to end the chain, so
				// three blocks give (0,1), (1,2), (2,-1).
				for(int i = 0;i < Blocks.Length - 1;i++)
				{
					BlockInstances[i] = new BlockInstance(i, i + 1);
				}
				BlockInstances[Blocks.Length - 1] = new BlockInstance(Blocks.Length - 1, -1);
			}
		}
		public CutSceneResourceData Clone()
		{
			CutSceneResourceData result = CreateInstance<CutSceneResourceData>();
			result.name = name;
			ReferenceHolder referenceHolder = new ReferenceHolder();
			result.Actors = new ScheduleActor[Actors.Length];
			for(int actorIndex = 0;actorIndex < result.Actors.Length;actorIndex++)
			{
				result.Actors[actorIndex] = Clone(Actors[actorIndex]);
			}
			result.Blocks = new Block[Blocks.Length];
			for(int blockIndex = 0;blockIndex < result.Blocks.Length;blockIndex++)
			{
				result.Blocks[blockIndex] = Clone(Blocks[blockIndex], ref referenceHolder);
			}
			// Assigning an array copies the reference, so the clone and the original share the
			// same block instances.
			result.BlockInstances = BlockInstances;
			return result;
		}
		private static T Clone<T>(T original) where T : ScriptableObject
		{
			// Instantiate gives its copy a clone suffix, so the original name is put back on the
			// copy.
			T result = (T)Instantiate(original);
			result.name = original.name;
			return result;
		}
		/// <summary>
		/// The dictionary is created lazily inside this struct, so the struct must be passed by
		/// ref. A by-value copy would create its own dictionary, and the caller would never see the
		/// clips added.
		/// </summary>
		private struct ReferenceHolder
		{
			private Dictionary<ClipBase, ClipBase> _referencedDictionary;
			public void Add(ClipBase original, ClipBase clone)
			{
				if(null == _referencedDictionary)
				{
					_referencedDictionary = new Dictionary<ClipBase, ClipBase>();
				}
				_referencedDictionary.Add(original, clone);
			}
			public ClipBase GetValue(ClipBase key)
			{
				// The indexer throws for a key that was never added, and the dictionary is still
				// null if no referenced clip has been seen yet.
				return _referencedDictionary[key];
			}
		}
		private static Block Clone(Block original, ref ReferenceHolder referenceHolder)
		{
			Block result = CreateInstance<Block>();
			result.name = original.name;
			result.StartFrame = original.StartFrame;
			result.EndFrame = original.EndFrame;
			result.Clips = Clone(original.Clips, ref referenceHolder);
			result.Flags = original.Flags;
			return result;
		}
		private static ClipBase[] Clone(ClipBase[] originalClips, ref ReferenceHolder referenceHolder)
		{
			ClipBase[] clips = new ClipBase[originalClips.Length];
			for(int clipIndex = 0;clipIndex < clips.Length;clipIndex++)
			{
				ClipBase original = originalClips[clipIndex];
				ClipBase clone = Clone(original);
				// Only clips marked as referenced are recorded. One holder serves all blocks, so a
				// target can be remapped only if its clip was cloned earlier, in this block or an
				// earlier one.
				if(original.IsReferenced)
				{
					referenceHolder.Add(original, clone);
				}
				HasTargetClipBase hasTarget = clone as HasTargetClipBase;
				if(null != hasTarget)
				{
					ClipBase[] newTargetClips = new ClipBase[hasTarget.TargetClips.Length];
					for(int targetClipIndex = 0;targetClipIndex < newTargetClips.Length;targetClipIndex++)
					{
						newTargetClips[targetClipIndex] = referenceHolder.GetValue(hasTarget.TargetClips[targetClipIndex]);
					}
					hasTarget.TargetClips = newTargetClips;
				}
				clips[clipIndex] = clone;
			}
			return clips;
		}
		internal List<string> GetPackPathList()
		{
			List<string> packPathList = new List<string>();
			for(int blockIndex = 0;blockIndex < Blocks.Length;blockIndex++)
			{
				Block blockClip = Blocks[blockIndex];
				for(int clipIndex = 0;clipIndex < blockClip.Clips.Length;clipIndex++)
				{
					LoadClip loadClip = blockClip.Clips[clipIndex] as LoadClip;
					if(null != loadClip)
					{
						// Each load clip builds its pack path from this asset's name.
						packPathList.Add(loadClip.GetPackPath(name));
					}
				}
			}
			return packPathList;
		}
		internal List<string> GetMapsetNameList()
		{
			List<string> mapsetPackNameList = new List<string>(2);
			for(int blockIndex = 0;blockIndex < Blocks.Length;blockIndex++)
			{
				Block blockClip = Blocks[blockIndex];
				for(int clipIndex = 0;clipIndex < blockClip.Clips.Length;clipIndex++)
				{
					ResourceClip resourceClip = blockClip.Clips[clipIndex] as ResourceClip;
					if(null != resourceClip && ResourceClip.ResourceType.ResourceType_Bg == resourceClip.resourceType)
					{
						mapsetPackNameList.Add(resourceClip.resourceName);
						// The break ends only this block's clip loop once two names are collected.
						if(2 == mapsetPackNameList.Count)
						{
							break;
						}
					}
				}
			}
			return mapsetPackNameList;
		}
		public void Dispose()
		{
			for(int actorIndex = 0;actorIndex < Actors.Length;actorIndex++)
			{
				Destroy(Actors[actorIndex]);
			}
			for(int blockIndex = 0;blockIndex < Blocks.Length;blockIndex++)
			{
				// Each block is disposed before the asset itself is destroyed.
				Blocks[blockIndex].Dispose();
				Destroy(Blocks[blockIndex]);
			}
		}
	}
}
