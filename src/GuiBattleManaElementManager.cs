/*
 * Shows the player's mana as a row of element icons and animates the row when the set of elements
 * changes. SetElements only records the requested elements. Update later replays the change as a
 * sequence of phases: removed icons fade out, surviving icons slide to their new slots, then new
 * icons appear. Each phase waits until no visible icon is still in that phase's animation status.
 * SetElementCounts and ClearElements skip the animation and lay out the row at once. All counts
 * are indexed by the element value cast to int.
 */
using UnityEngine;
using Ixrelin.Battle;

public class GuiBattleManaElementManager : MonoBehaviour
{
  /// <summary>
  /// Icon slots in display order. The icons of each element occupy a contiguous run, with element 0
  /// first.
  /// </summary>
  [SerializeField()]
  GuiBattleControlReference[] elementIcon = new GuiBattleControlReference[0];


  /// <summary>
  /// Counts of icons per element as currently displayed. These drive the removal and shift index
  /// arithmetic.
  /// </summary>
  int[] currentElementCount = new int[8];
  /// <summary>
  /// Target counts for the animation in progress, copied from the reservation when it starts.
  /// </summary>
  int[] nextElementCount = new int[8];
  /// <summary>
  /// Counts requested by SetElements but not yet animated.
  /// </summary>
  int[] reservedElementCount = new int[8];
  bool dirtyReservedElementCount;



  /// <summary>
  /// If an earlier reservation has not yet been consumed by Update, it is discarded first, so the
  /// latest call wins. Otherwise the array is already zero because ExecuteChangeElement clears it.
  /// </summary>
  public void SetElements(ElementAttributeType[] elements)
  {
    if ( dirtyReservedElementCount )
    {
      for ( int i = 0; i < reservedElementCount.Length; i++ )
      {
        reservedElementCount[i] = 0;
      }
    }

    for ( int i = 0; i < elements.Length; i++ )
    {
      reservedElementCount[(int)elements[i]]++;
    }
    dirtyReservedElementCount = true;
  }



  public void SetElementCounts(int[] counts)
  {
    int iconIndex = 0;
    for ( int e = 0; e < counts.Length; e++ )
    {
      for ( int i = 0; i < counts[e]; i++ )
      {
        // Fills slots in element order. For example, counts {2,1} give two element-0 icons in
        // slots 0 and 1 and an element-1 icon in slot 2.
        var icon = elementIcon[iconIndex++].CreateInstance().GetComponent<GuiBattleManaElement>();
        icon.ElementType = (ElementAttributeType)e;
        icon.UIActiveImmediate();
      }
    }

    // Slots beyond the new total are hidden and their type is reset.
    for ( int i = iconIndex; i < elementIcon.Length; i++ )
    {
      if ( elementIcon[i].Instance != null )
      {
        var icon = elementIcon[i].Instance.GetComponent<GuiBattleManaElement>();
        icon.ElementType = ElementAttributeType.None;
        icon.UIPassiveImmediate();
      }
    }

    for ( int i = 0; i < currentElementCount.Length; i++ )
    {
      // Keeps the running animation logic in sync with what is on screen.
      currentElementCount[i] = i < counts.Length ? counts[i] : 0;
    }
  }



  public void ClearElements()
  {
    for ( int i = 0;i<elementIcon.Length;i++ )
    {
      if ( elementIcon[i].Instance != null )
      {
        var icon = elementIcon[i].Instance.GetComponent<GuiBattleManaElement>();
        icon.ElementType = ElementAttributeType.None;
        icon.UIPassiveImmediate();
      }
    }

    for ( int i = 0; i < currentElementCount.Length; i++ )
    {
      currentElementCount[i] = 0;
    }
  }



  /// <summary>
  /// OriginalMax icons are focused together with any chosen element. None removes focus from every
  /// icon.
  /// </summary>
  public void SetFocusElement(Ixrelin.Battle.ElementAttributeType type)
  {
    if ( type != ElementAttributeType.None )
    {
      for ( int i = 0;i < elementIcon.Length; i++ )
      {
        if ( elementIcon[i].Instance != null )
        {
          GuiBattleManaElement element = elementIcon[i].Instance.GetComponent<GuiBattleManaElement>();
          if ( element.ElementType == type ||
               element.ElementType == ElementAttributeType.OriginalMax )
          {
            element.Focus = true;
          }
          else
          {
            element.Focus = false;
          }
        }
      }
    }
    else
    {
      for ( int i = 0;i < elementIcon.Length; i++ )
      {
        if ( elementIcon[i].Instance != null )
        {
          GuiBattleManaElement element = elementIcon[i].Instance.GetComponent<GuiBattleManaElement>();
          element.Focus = false;
        }
      }
    }
  }



  void Awake()
  {
    status = Status.Idle;
  }



  void Update()
  {
    // The three non-idle states run in order. Each phase that has nothing to animate falls
    // straight through to the next one inside its Execute call.
    switch ( status )
    {
    case Status.Idle:
    default:
      if ( dirtyReservedElementCount )
      {
        ExecuteChangeElement();
        // Cleared only after the reservation has been copied, so a later SetElements starts a
        // fresh count.
        dirtyReservedElementCount = false;
      }
      break;
    case Status.RemoveElement:
      if ( IsElementFinished(GuiBattleManaElement.Status.UIPassive) )
      {
        if ( !ExecuteShiftElement() )
        {
          status = Status.Idle;
        }
      }
      break;
    case Status.ShiftElement:
      if ( IsElementFinished(GuiBattleManaElement.Status.UIMove) )
      {
        if ( !ExecuteAddElement() )
        {
          status = Status.Idle;
        }
      }
      break;
    case Status.AddElement:
      if ( IsElementFinished(GuiBattleManaElement.Status.UIActive) )
      {
        status = Status.Idle;
      }
      break;
    }
  }



  Status status;
  enum Status
  {
    Idle,
    RemoveElement,
    ShiftElement,
    AddElement
  }



  bool ExecuteChangeElement()
  {
    for ( int i = 0; i < nextElementCount.Length; i++ )
    {
      nextElementCount[i] = reservedElementCount[i];
    }
    for ( int i = 0; i < reservedElementCount.Length; i++ )
    {
      reservedElementCount[i] = 0;
    }

    return ExecuteRemoveElement();
  }



  /// <summary>
  /// For each element, the leading icons of its run fade out. For example, current {2,3} and next
  /// {1,1}: element 0's run is slots 0–1, so slot 0 fades. Element 1's run is slots 2–4, so slots 2
  /// and 3 fade.
  /// </summary>
  bool ExecuteRemoveElement()
  {
    bool removeElement = false;
    int currentIconIndex = 0;
    for ( int e = 0; e < 8; e++ )
    {
      int removeCount = currentElementCount[e] - nextElementCount[e];
      for ( int i = 0; i < removeCount; i++ )
      {
        int iconIndex = currentIconIndex + i;
        if ( elementIcon[iconIndex].Instance != null && elementIcon[iconIndex].Instance.activeSelf )
        {
          elementIcon[iconIndex].Instance.GetComponent<GuiBattleManaElement>().UIPassive();
          removeElement = true;
        }
      }

      // Advances by the old count so the next element's run is located in the old layout.
      currentIconIndex += currentElementCount[e];
    }
    if ( !removeElement )
    {
      return ExecuteShiftElement();
    }
    status = Status.RemoveElement;
    return true;
  }



  /// <summary>
  /// Moves survivors into the new packed layout. For a growing element, its addCount new slots come
  /// first and are hidden until the add phase, and every old icon shifts. For a shrinking element,
  /// the trailing old icons survive. In the earlier example, slot 1 moves to 0 and slot 4 moves to
  /// 1.
  /// </summary>
  bool ExecuteShiftElement()
  {
    int currentIconIndex = 0;
    int nextIconIndex = 0;
    bool shiftElement = false;

    for ( int e = 0; e < 8; e++ )
    {
      if ( nextElementCount[e] > 0 )
      {
        ElementAttributeType elementType = (ElementAttributeType)e;
        var iconIndex = currentIconIndex;
        int iconCount;
        if ( nextElementCount[e] > currentElementCount[e] )
        {
          int addCount = nextElementCount[e] - currentElementCount[e];
          for ( int i = 0; i < addCount; i++ )
          {
            if ( elementIcon[nextIconIndex].Instance != null )
            {
              elementIcon[nextIconIndex].Instance.GetComponent<GuiBattleManaElement>().UIPassiveImmediate();
            }

            nextIconIndex++;
          }
          iconCount = currentElementCount[e];
        }
        else
        {
          // Skips the icons that faded out in the removal phase.
          iconIndex += (currentElementCount[e] - nextElementCount[e]);
          iconCount = nextElementCount[e];
        }

        for ( int i = 0; i < iconCount; i++ )
        {
          var icon = elementIcon[nextIconIndex].CreateInstance().GetComponent<GuiBattleManaElement>();

          icon.ElementType = elementType;

          icon.UIActiveImmediate();

          if ( nextIconIndex != iconIndex )
          {
            // Offset from the new slot back to the old one, so the icon animates from its previous
            // position.
            UnityEngine.Vector3 from = elementIcon[iconIndex].transform.localPosition - elementIcon[nextIconIndex].transform.localPosition;
            icon.Shift(from);
            shiftElement = true;
          }
          nextIconIndex++;
          iconIndex++;
        }
      }

      currentIconIndex += currentElementCount[e];
    }
    if ( !shiftElement )
    {
      return ExecuteAddElement();
    }
    // Leftover slots past the new total are hidden once something shifted.
    for ( int i = nextIconIndex; i < elementIcon.Length; i++ )
    {
      if (  elementIcon[i].Instance != null )
      {
        elementIcon[i].Instance.GetComponent<GuiBattleManaElement>().UIPassiveImmediate();
      }
    }

    status = Status.ShiftElement;
    return true;
  }



  /// <summary>
  /// Only slots whose type changed play the appear animation. Slots already showing the right
  /// element stay as they are.
  /// </summary>
  bool ExecuteAddElement()
  {
    bool addElement = false;
    int iconIndex = 0;
    for ( int e = 0; e < 8; e++ )
    {
      if ( nextElementCount[e] > 0 )
      {
        ElementAttributeType elementType = (ElementAttributeType)e;
        for ( int i = 0; i < nextElementCount[e]; i++ )
        {
          var icon = elementIcon[iconIndex].CreateInstance().GetComponent<GuiBattleManaElement>();

          if ( icon.ElementType != elementType )
          {
            icon.ElementType = elementType;
            icon.UIActive();
            addElement = true;
          }
          iconIndex++;
        }
      }
    }
    // The target becomes the displayed layout even when nothing animated.
    for ( int i = 0; i < currentElementCount.Length; i++ )
    {
      currentElementCount[i] = nextElementCount[i];
    }

    if ( addElement )
    {
      status = Status.AddElement;
    }
    return addElement;
  }



  /// <summary>
  /// Returns false while any visible icon still reports the given status, which keeps the phase
  /// waiting until every animation has finished.
  /// </summary>
  bool IsElementFinished(GuiBattleManaElement.Status status)
  {
    for ( int i = 0; i < elementIcon.Length; i++ )
    {
      if ( elementIcon[i].Instance != null && elementIcon[i].Instance.activeInHierarchy &&
           elementIcon[i].Instance.GetComponent<GuiBattleManaElement>().CurrentStatus == status )
      {
        return false;
      }
    }

    return true;
  }
}
