/*
 * Wraps one load or unload request on a LoadResource; CacheManager calls Update on the queued head
 * each frame until it returns true.
 */
using UnityEngine;

namespace Ixrelin.Loader {
	public class Command {

		public enum Type {
			Load	= 0,
			Unload	,
		}

		private Type _type;
		private LoadResource _resource;

		public Command( Type type, LoadResource resource )
		{
			_type = type;
			_resource = resource;
		}

		/// <summary>
		/// Advances the resource first, then reports done once it rests at the target step:
		/// UnloadRequestWait after a load, LoadRequestWait after an unload. An unload on a resource
		/// that is not loaded finishes at once.
		/// </summary>
		public bool Update()
		{
			bool ret = false;

			_resource.Update();

			switch( _type ) {
			case Type.Load:
				switch( _resource.GetStep() ) {
				case LoadResource.Step.LoadRequestWait:
					_resource.Load();
					break;
				case LoadResource.Step.UnloadRequestWait:
					ret = true;
					break;
				default:
					break;
				}
				break;

			case Type.Unload:
				if( _resource.GetStep() == LoadResource.Step.UnloadRequestWait ) {
					_resource.Unload();
				}
				if( _resource.GetStep() == LoadResource.Step.LoadRequestWait ) {
					ret = true;
				}
				break;
			}

			return ret;
		}
	}
}
