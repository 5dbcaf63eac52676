/*
 * A registry of clip listener holders keyed by name, with a fallback. The indexer returns the
 * holder registered for a clip name, or the default given at construction when there is none. Find
 * returns null instead, so callers can tell a registered holder from the fallback.
 */
using System.Collections.Generic;

namespace Ixrelin.Scheduler
{
    /// <summary>
    /// Plain holder that stores whatever motion listener is assigned to it.
    /// </summary>
    internal class ClipListenerHolder : IClipListenerHolder
    {
        #region IClipListenerHolder implementation

        public ICutMotionListener MotionListener{ get;set;}

        #endregion
    }

    public class ClipListenerHolderContainer
    {
        readonly Dictionary<string,IClipListenerHolder> _container = new Dictionary<string, IClipListenerHolder>();

        public ClipListenerHolderContainer(IClipListenerHolder clipListenerHolder)
        {
            this.DefaultClipListenerHolder = clipListenerHolder;
        }

        public IClipListenerHolder DefaultClipListenerHolder { get;private set;}

        public void Clear()
        {
            _container.Clear();
        }

        public void Erase(string clipName)
        {
            _container.Remove(clipName);
        }

        public IClipListenerHolder this[string clipName]
        {
            get
            {
                if(_container.ContainsKey(clipName))
                {
                    return _container[clipName];
                }
                else
                {
                    return this.DefaultClipListenerHolder;
                }
            }
            set
            {
                // Setting adds or replaces the entry; Erase and Clear remove entries but never the
                // default.
                _container[clipName] = value;
            }
        }

        public IClipListenerHolder Find(string clipName)
        {
            if(_container.ContainsKey(clipName))
            {
                return _container[clipName];
            }
            else
            {
                return null;
            }
        }
    }
}
