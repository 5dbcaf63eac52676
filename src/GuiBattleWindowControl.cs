/*
 * Wraps a header label and a window widget. It sets the header through the GUI text lookup and
 * reads or writes the widget's size, and every member tolerates an unassigned reference.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiBattleWindowControl : MonoBehaviour
{
    public UILabel headerLabel;

    public UIWidget windowWidget;

    private string headerText;


    public string HeaderText
    {
        get { return headerText; }
        set
        {
            headerText = value;
            if (headerLabel != null)
            {
                // The raw key is stored, while the label shows the looked-up text.
                Util.SetText(headerLabel, Util.GetGuiText(headerText), true);
            }
        }
    }


    public int WindowWidth
    {
        // Reports 0 when no widget is assigned; the setters then ignore the value.
        get { return windowWidget != null ? windowWidget.width : 0; }
        set {
            if (windowWidget != null)
            {
                windowWidget.width = value;
            }  
        }
    }


    public int WindowHeight
    {
        get { return windowWidget != null ? windowWidget.height : 0; }
        set {
            if (windowWidget != null)
            {
                windowWidget.height = value;
            }  
        }
    }


    public Bounds CalculateBounds()
    {
        // With no widget assigned, this returns an empty Bounds at the origin.
        return windowWidget != null ? windowWidget.CalculateBounds(transform) : new Bounds();
    }
}
