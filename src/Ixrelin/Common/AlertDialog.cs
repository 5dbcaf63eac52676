/*
 * Wraps one GUI message box. Show creates it, DialogResult asks the GUI manager whether a button
 * has been chosen, and Dispose destroys the box and clears the handle so a later Show can create a
 * new one.
 */
using System;

using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;

using UnityEngine;

namespace Ixrelin.Common
{
	public class AlertDialog : IDisposable
	{
		private Gui.Api.GuiHandle dialogHandle = null;



		public AlertDialog ()
		{

		}

		public void Show(string title, string message)
		{
			// While a box is held, another Show call does nothing, so the first title and message
			// stay until Dispose.
			if( dialogHandle == null)
			{
				var message_param = new GuiMessageBox.Param( 
				                                             GuiMessageBox.Buttons.FromText,
				                                             title,
				                                             message,
				                                             GuiMessageBox.Skin.SystemMenu,
				                                             SortId.MessageBox,
				                                             false, null );
				dialogHandle = Gui.Api.CreateMessageBox( message_param );
			}
		}

		public AlertDialogResult DialogResult { 
			get {
				if(dialogHandle != null) {
			
					GuiMessageBox messageBox = GuiManager.Instance.GetProduct(dialogHandle) as GuiMessageBox;
					// Any result other than Unchoiced reads as Decide, without telling which
					// button was pressed; a handle whose product is gone reads as None.
					if( messageBox != null && messageBox.GetResult() != GuiMessageBox.ResultId.Unchoiced)
					{
						return AlertDialogResult.Decide;
					}
				}
				return AlertDialogResult.None;
			} 
		}

		public void Dispose()
		{
			if(this.dialogHandle != null)
			{
				GuiManager.Instance.DestroyProduct(dialogHandle);
				this.dialogHandle = null;
			}
		}
	}
}
