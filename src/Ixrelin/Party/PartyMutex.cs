/*
 * Guards party actions with one shared flag: Lock is a coroutine that waits until no main async
 * commands remain, hides the stamp button, then sets the flag; UnLock clears it and shows the
 * button again only in party mode while exec_battle is set.
 */
using Ixrelin;
using Ixrelin.Party;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Ixrelin.Party
{
    public class PartyMutex
    {
        /// <summary>
        /// Static, so all instances share it.
        /// </summary>
        private static bool mutex = false;
        public static bool IsPartyMutex()
        {
            return mutex;
        }
        public IEnumerator Lock()
        {
            #region wait async command
            while (App.Api.GetMainAsyncCommandCount() > 0)
            {
                yield return null;
                continue;
            }
            #endregion

            Gui.Api.ShowHideStampButton(false);

            mutex = true;
        }

        public void UnLock()
        {
            if (mutex)
            {

                if (App.Api.IsPartyMode())
                {
                    if (PartyManager.Instance.exec_battle)
                    {
                        Gui.Api.ShowHideStampButton(true);
                    }
                }

                mutex = false;
            }
        }
    }
}
