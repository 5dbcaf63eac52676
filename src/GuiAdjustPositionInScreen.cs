 /*
  * Keeps a group of widgets inside a screen-space rectangle by nudging its transform every frame.
  * The union of child UIWidget bounds is measured in Awake. OnEnable scales the configured rect to
  * the current screen width and snaps the group into place. LateUpdate then measures how far each
  * edge overshoots, converts that pixel offset to world units by dividing by half the screen
  * height, and limits movement to moveSpeed pixels per second. onPositionAdjusted fires after
  * every adjustment.
  */
 using UnityEngine;
 
 using WrapperApi = Ixrelin.App.Api;
 using GuiUtil = Ixrelin.Gui.Util;
 
 public class GuiAdjustPositionInScreen : MonoBehaviour
 {
     public delegate void PositionAdjustedCallback ();
 
     /// <summary>
     /// The allowed area in pixels, with x and width authored for a full-HD-wide screen; OnEnable
     /// rescales them into realScreenRect.
     /// </summary>
     public Rect screenRect;
     public PositionAdjustedCallback onPositionAdjusted;
     public float moveSpeed = 1000f;
     public bool includeInactive = true;
 
     Vector2 widgetCenter;
     Vector2 widgetSize;
 
     Vector3 lastPosition;
     Rect realScreenRect;
     /// <summary>
     /// When true, the next AdjustPosition jumps straight to the clamped position instead of moving
     /// at moveSpeed.
     /// </summary>
     bool firstUpdate;
 
     public Vector2 WidgetCenter { set { widgetCenter = value; } get { return widgetCenter; } }
     public Vector2 WidgetSize { set { widgetSize = value; } get { return widgetSize; } }
 
 
     void Awake()
     {
         // 登録されているUIWidgetのUnion(Bounds)計算
         CalculateWiedgetRect();
     }
 
     void OnEnable()
     {
         realScreenRect = screenRect;
 
         // 基準点がHD解像度で定義されている為、それ以外(現在はwqhd)だった場合にX軸の長さが変わるので修正。
         var mul = GuiUtil.GetScreenSize().x / GuiUtil.GetFullHDSize().x;
         // Only x is scaled. For example, a 2560-wide screen gives mul = 2560/1920 ≈ 1.33, so an x
         // of -960 becomes -1280.
         realScreenRect.x *= mul;
         realScreenRect.width *= mul;
 
         ResetLastPosition();
         AdjustPosition();
     }
 
     void LateUpdate()
     {
         AdjustPosition();
     }
 
     public void ResetLastPosition()
     {
         lastPosition = transform.position;
         firstUpdate = true;
     }
 
     void AdjustPosition()
     {
         var dt = WrapperApi.GetDeltaTime();
 
         var screenSize = GuiUtil.GetScreenSize();
         var halfScreenHeight = screenSize.y / 2f;
 
         var newPosition = transform.position;
         var widgetRect = GetCurrentWidgetRect(newPosition);
 
         var moveVecSum = Vector3.zero;
         if( widgetRect.xMin < realScreenRect.xMin )
         {
             moveVecSum.x += realScreenRect.xMin - widgetRect.xMin;
         }
         if( widgetRect.xMax > realScreenRect.xMax )
         {
             moveVecSum.x += realScreenRect.xMax - widgetRect.xMax;
         }
         // The y tests run the opposite way to x because the widget rect has a negative height.
         // Unity's Rect keeps yMin as its y origin, so yMin is the upper edge and yMax the lower
         // edge.
         if( widgetRect.yMin > realScreenRect.yMin )
         {
             moveVecSum.y += realScreenRect.yMin - widgetRect.yMin;
         }
         if( widgetRect.yMax < realScreenRect.yMax )
         {
             moveVecSum.y += realScreenRect.yMax - widgetRect.yMax;
         }
         if( moveVecSum.magnitude > 0f )
         {
             // Converts pixels to world units. With a 1080-high screen, a 40-pixel overshoot
             // becomes 40/540 ≈ 0.074.
             moveVecSum /= halfScreenHeight;
             newPosition += moveVecSum;
         }
 
         if( !firstUpdate && moveSpeed > 0f )
         {
             moveVecSum = newPosition - lastPosition;
             // The per-frame step limit in world units. moveSpeed 1000 at dt 0.016 gives 16/540 ≈
             // 0.03, so the 0.074 shift above takes three frames.
             var covSpeed = moveSpeed * dt / halfScreenHeight;
             if( moveVecSum.magnitude > covSpeed )
             {
                 newPosition = lastPosition + moveVecSum.normalized * covSpeed;
             }
         }
 
         transform.position = newPosition;
         // The next frame's speed limit is measured from lastPosition. A position set elsewhere is
         // pulled back at moveSpeed unless ResetLastPosition is called first.
         lastPosition = newPosition;
         firstUpdate = false;
 
         if( onPositionAdjusted != null )
         {
             onPositionAdjusted();
         }
     }
 
     void OnDrawGizmosSelected()
     {
         // Draws the allowed area in yellow and the current widget area in red, in world units,
         // using the same half-height scale as AdjustPosition.
         if( !enabled) { return; }
         
         var screenSize = GuiUtil.GetScreenSize();
         var halfScreenHeight = screenSize.y / 2f;
 
         Gizmos.color = Color.yellow;
         Gizmos.DrawWireCube( realScreenRect.center / halfScreenHeight, realScreenRect.size / halfScreenHeight );
 
         var widgetRect = GetCurrentWidgetRect( transform.position );
         Gizmos.color = Color.red;
         Gizmos.DrawWireCube( widgetRect.center / halfScreenHeight, widgetRect.size / halfScreenHeight );
     }
 
     //--------------------------------------------
     // widgetSize, widgetCenter をUnionで計算
     public void CalculateWiedgetRect()
     {
         // Rect に UIWidget の widgetSize, widgetCenter をUnionで計算させる
         var rect = new Rect();
         bool first = false;
         // includeInactive decides whether hidden children count toward the union.
         var waidgets = gameObject.GetComponentsInChildren<UIWidget>( includeInactive );     // UIWidget取得
         for( int i=0; i<waidgets.Length; i++ )
         {
             var bounds = waidgets[i].CalculateBounds(transform);    // AttachPoint のTransformからみて各UIWidgetのUnionで求められたBoundsが返ってくる
             if( !first )
             {
                 // Size is set before center because the center setter places the rect from its
                 // current width and height. The reverse order would leave the first rect shifted
                 // by half its size.
                 rect.size = bounds.size;
                 rect.center = bounds.center;
                 first = true;
             }
             else
             {
                 // boundsのmin, maxをrectに加える。
                 // min, maxは左下が原点で右上に行くのがplus。
                 if( bounds.min.x < rect.xMin )
                 {
                     rect.xMin = bounds.min.x;
                 }
                 if( bounds.max.x > rect.xMax )
                 {
                     rect.xMax = bounds.max.x;
                 }
 
                 if( bounds.min.y < rect.yMin )
                 {
                     rect.yMin = bounds.min.y;
                 }
                 if( bounds.max.y > rect.yMax )
                 {
                     rect.yMax = bounds.max.y;
                 }
             }
         }
 
         // 最終的にrectから計算された結果をPropertyにセット
         widgetCenter = rect.center;
         // With no widgets, the rect stays empty, so both center and size become zero.
         widgetSize = rect.size;
     }
 
 
     //--------------------------------------------
     // 座標を使って、算出されたPositionを返す。
     Rect GetCurrentWidgetRect( Vector3 pos )
     {
         var screenSize = GuiUtil.GetScreenSize();
         var halfScreenHeight = screenSize.y / 2f;
 
         // The height is negated, which is why AdjustPosition compares the y edges the other way
         // round.
         var widgetRect = new Rect( 0, 0, widgetSize.x, -widgetSize.y );
         // The transform position is in world units. Multiplying by half the screen height gives
         // pixels, and the stored widget center offset is then added.
         widgetRect.center = pos * halfScreenHeight;
 
         widgetRect.center += widgetCenter;
 
         return widgetRect;
     }
 };
