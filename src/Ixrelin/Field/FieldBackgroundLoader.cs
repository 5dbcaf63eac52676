/*
 * Three background loaders built on DefaultBackgroundLoader. The boss-appearance loader starts
 * loading the view-model character spec of the targeted gadget and reports loaded once that task
 * id no longer exists. The text-display loader reports unloaded when the action camera ends.
 */
using Ixrelin.Zone;

namespace Ixrelin.Field {
    public class AppearBossBackgroundLoader : DefaultBackgroundLoader {
        private uint load_taskid;

        public override void Load(int actionIndex) {
            string gadgetName = Api.GetTargetGadgetName();
            load_taskid = Loader.Api.LoadCharaSpec(SequenceAction.GetViewModelCharaSpec(gadgetName));
        }

        public override bool IsLoaded(int actionIndex) {
            return (!App.Api.IsExistTaskId(load_taskid));
        }
    }

    public class HitBossBackgroundLoader : DefaultBackgroundLoader {

    }

    public class DisplayTextBackgroundLoader : DefaultBackgroundLoader {

        public override bool IsUnloaded(int actionIndex) {
            return (IsEndActionCamera(actionIndex));
        }
    }
}
