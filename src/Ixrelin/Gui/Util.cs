using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Gui
{
	/// <summary>
	/// GUI helpers: finding parts of a layout, widgets, buttons, tweens, screen positions, texts and
	/// sounds. Several are extension methods, so they can also be called on the object itself.
	/// </summary>
	public static partial class Util
	{
		/// <summary>
		/// Shared step timer of the screens' staged setup (Start, then IsStep per stage).
		/// </summary>
		public static InitTimer s_InitTimer = new InitTimer();

		/// <summary>
		/// While true, SetUpButton makes the button keep its normal colour when disabled.
		/// </summary>
		public static bool s_IgnoreButtonDisableColor = true;

		/// <summary>
		/// While true, GetInsideScreenPos also keeps the window off the main menu's tab column.
		/// </summary>
		public static bool s_InsideScreenWithTab = false;

		/// <summary>
		/// Slide of the show/hide position tweens: shown from this offset, hidden to it.
		/// </summary>
		public static readonly Vector3 SHOW_HIDE_TWEEN_OFFSET = new Vector3(100f, 0f, 0f);

		//----------------------------------------------------------------------
		//log

		public static void ConsoleLog(string str)
		{
			if (string.IsNullOrEmpty(str)) return;
			Ixrelin.Debug.Api.ConsoleLog(str);
		}

		public static void ConsoleLogWarning(string str)
		{
			if (string.IsNullOrEmpty(str)) return;
			Ixrelin.Debug.Api.ConsoleLogWarning(str);
		}

		public static void ConsoleLogError(string str)
		{
			if (string.IsNullOrEmpty(str)) return;
			Ixrelin.Debug.Api.ConsoleLogError(str);
		}

		public static void ConsoleLogSeparator()
		{
			ConsoleLog(MainLoop.IsTTY() ? "----------------------------------------------------------------" : string.Empty);
		}

		//----------------------------------------------------------------------
		//find

		/// <summary>
		/// The component T of the first object named name in go's hierarchy (go included);
		/// inactive objects are searched only with bIncludeInactive.
		/// </summary>
		public static T GetComponent<T>(this GameObject go, string name, bool bIncludeInactive = false) where T : Component
		{
			if (go == null) return null;
			T[] components = go.GetComponentsInChildren<T>(bIncludeInactive);
			for (int i = 0; i < components.Length; ++i)
			{
				if (components[i].gameObject.name == name) return components[i];
			}
			return null;
		}

		/// <summary>
		/// The first object named name in go's hierarchy (go included).
		/// </summary>
		public static GameObject FindAllChildrenGameObject(this GameObject go, string name, bool bIncludeInactive = false)
		{
			if (go == null) return null;
			Transform[] transforms = go.GetComponentsInChildren<Transform>(bIncludeInactive);
			for (int i = 0; i < transforms.Length; ++i)
			{
				if (transforms[i].gameObject.name == name) return transforms[i].gameObject;
			}
			return null;
		}

		/// <summary>
		/// Depth-first search below go; inactive objects are searched unless bIncludeInactive is false.
		/// </summary>
		public static Transform FindAllChildren(GameObject go, string name, bool bIncludeInactive = true)
		{
			if (go == null) return null;
			return _FindDeep(go.transform, name, bIncludeInactive);
		}

		private static Transform _FindDeep(Transform t, string name, bool bIncludeInactive)
		{
			Transform child = t.Find(name);
			if (child != null && !bIncludeInactive && !child.gameObject.activeInHierarchy) child = null;
			for (int i = 0; child == null && i < t.childCount; ++i)
			{
				Transform sub = t.GetChild(i);
				if (!bIncludeInactive && !sub.gameObject.activeInHierarchy) continue;
				child = _FindDeep(sub, name, bIncludeInactive);
			}
			return child;
		}

		/// <summary>
		/// A direct child of go.
		/// </summary>
		public static GameObject FindChildGameObject(GameObject go, string name)
		{
			if (go == null) return null;
			Transform child = go.transform.Find(name);
			return (child != null) ? child.gameObject : null;
		}

		/// <summary>
		/// Walks up from go (go included) to the first object whose name contains name, or equals
		/// it with bIsPerfectMatch. Instances are renamed with prefixes and numbers, so a part of
		/// the name is usually enough.
		/// </summary>
		public static GameObject FindInParentsGameObject(GameObject go, string name, bool bIsPerfectMatch = false)
		{
			Transform t = (go != null) ? go.transform : null;
			while (t != null)
			{
				string objName = t.gameObject.name;
				if (bIsPerfectMatch ? (objName == name) : objName.Contains(name)) return t.gameObject;
				t = t.parent;
			}
			return null;
		}

		/// <summary>
		/// "root/child/.../go", for logs.
		/// </summary>
		public static string GetObjectPath(GameObject go)
		{
			if (go == null) return "null";
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
			{
				path = t.gameObject.name + "/" + path;
			}
			return path;
		}

		//----------------------------------------------------------------------
		//component

		public static T GetProduct<T>(GameObject go) where T : GuiProduct
		{
			return (go != null) ? go.GetComponent<T>() : null;
		}

		/// <summary>
		/// The component T of go, added when go has none.
		/// </summary>
		public static T ExAttachComponent<T>(GameObject go) where T : Component
		{
			T cmp = go.GetComponent<T>();
			if (cmp == null) cmp = go.AddComponent<T>();
			return cmp;
		}

		public static Component ExAttachComponent(GameObject go, Type type)
		{
			Component cmp = go.GetComponent(type);
			if (cmp == null) cmp = go.AddComponent(type);
			return cmp;
		}

		/// <summary>
		/// Destroys the components T of go, and of its whole hierarchy with bIncludeChildren.
		/// </summary>
		public static void RemoveComponent<T>(this GameObject go, bool bIncludeChildren = false) where T : Component
		{
			if (go == null) return;
			T[] components = bIncludeChildren ? go.GetComponentsInChildren<T>(true) : go.GetComponents<T>();
			for (int i = 0; i < components.Length; ++i)
			{
				UnityEngine.Object.Destroy(components[i]);
			}
		}

		/// <summary>
		/// Moves go under parent and keeps its local position, rotation and scale.
		/// </summary>
		public static void SetParent(this GameObject go, GameObject parent)
		{
			if (go == null) return;
			Transform t = go.transform;
			Vector3 pos = t.localPosition;
			Quaternion rot = t.localRotation;
			Vector3 scale = t.localScale;
			t.parent = (parent != null) ? parent.transform : null;
			t.localPosition = pos;
			t.localRotation = rot;
			t.localScale = scale;
		}

		//----------------------------------------------------------------------
		//active, enable

		public static void SetActive(GameObject go, bool bIsActive)
		{
			if (go == null) return;
			if (go.activeSelf != bIsActive) go.SetActive(bIsActive);
		}

		public static void SetActive(MonoBehaviour cmp, bool bIsActive)
		{
			if (cmp == null) return;
			SetActive(cmp.gameObject, bIsActive);
		}

		/// <summary>
		/// Sets the active state of go's direct children (go itself is left as it is).
		/// </summary>
		public static void SetActiveChild(this GameObject go, bool bIsActive)
		{
			if (go == null) return;
			Transform t = go.transform;
			for (int i = 0; i < t.childCount; i++) SetActive(t.GetChild(i).gameObject, bIsActive);
		}

		public static void SetEnable(this MonoBehaviour cmp, bool bIsEnable)
		{
			if (cmp == null) return;
			if (cmp.enabled != bIsEnable) cmp.enabled = bIsEnable;
		}

		/// <summary>
		/// Switches the widgets of go, and of its whole hierarchy with bIncludeChildren.
		/// </summary>
		public static void SetWidgetEnable(GameObject go, bool bIsEnable, bool bIncludeChildren = false)
		{
			if (go == null) return;
			UIWidget[] widgets = bIncludeChildren ? go.GetComponentsInChildren<UIWidget>(true) : go.GetComponents<UIWidget>();
			for (int i = 0; i < widgets.Length; ++i)
			{
				widgets[i].enabled = bIsEnable;
			}
		}

		public static void SetColliderEnable(this GameObject go, bool bIsEnable)
		{
			if (go == null) return;
			Collider[] colliders = go.GetComponentsInChildren<Collider>(true);
			for (int i = 0; i < colliders.Length; ++i)
			{
				colliders[i].enabled = bIsEnable;
			}
		}

		/// <summary>
		/// Off then on again, so NGUI picks up widgets and tweens that were just added.
		/// </summary>
		public static void RefreshActive(GameObject go)
		{
			if (go == null) return;
			go.SetActive(false);
			go.SetActive(true);
		}

		//----------------------------------------------------------------------
		//widget

		/// <summary>
		/// The widget of go; an empty one is added when go has none, to give the object a size and
		/// an alpha.
		/// </summary>
		public static UIWidget CreateDummyWidget(this GameObject go)
		{
			return ExAttachComponent<UIWidget>(go);
		}

		public static void SetMarkAsChanged(this GameObject go)
		{
			if (go == null) return;
			UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
			for (int i = 0; i < widgets.Length; ++i)
			{
				widgets[i].MarkAsChanged();
			}
		}

		public static int GetBiggestWidgetDepth(GameObject go)
		{
			int depth = 0;
			if (go == null) return depth;
			UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
			for (int i = 0; i < widgets.Length; ++i)
			{
				depth = (i == 0) ? widgets[i].depth : Mathf.Max(depth, widgets[i].depth);
			}
			return depth;
		}

		public static int GetSmallestWidgetDepth(GameObject go)
		{
			int depth = 0;
			if (go == null) return depth;
			UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
			for (int i = 0; i < widgets.Length; ++i)
			{
				depth = (i == 0) ? widgets[i].depth : Mathf.Min(depth, widgets[i].depth);
			}
			return depth;
		}

		public static void SetColor(this UIWidget widget, Color color)
		{
			if (widget == null) return;
			widget.color = color;
		}

		public static void SetAlpha(this UIWidget widget, float fAlpha)
		{
			if (widget == null) return;
			widget.alpha = fAlpha;
		}

		public static void SetLabelEffectColor(this UILabel label, Color color)
		{
			if (label == null) return;
			label.effectColor = color;
		}

		public static void SetLabelInfo(UILabel label, Color color, Color effectColor, Color gradientTop, Color gradientBottom)
		{
			if (label == null) return;
			label.color = color;
			label.effectColor = effectColor;
			label.gradientTop = gradientTop;
			label.gradientBottom = gradientBottom;
		}

		/// <summary>
		/// Makes the label blink between two colours in step with GuiManager's reference tween;
		/// two equal colours stop the blinking.
		/// </summary>
		public static void SetFlushColor(UILabel label, Color color1, Color color2)
		{
			if (label == null) return;
			TweenColor tween = ExAttachComponent<TweenColor>(label.gameObject);
			if (color1 == color2)
			{
				tween.enabled = false;
				label.color = color1;
				return;
			}
			tween.from = color1;
			tween.to = color2;
			tween.style = UITweener.Style.PingPong;
			tween.enabled = true;
			GuiManager.Instance.SetUpTweenRef(tween);
		}

		public static void SetWidgetPos(GameObject go, Vector3 vPos, bool bIsWorld)
		{
			if (go == null) return;
			if (bIsWorld)
			{
				go.transform.position = vPos;
			}
			else
			{
				go.transform.localPosition = vPos;
			}
		}

		//----------------------------------------------------------------------
		//sprite

		public static void SetSprite(UISprite sprite, string strSpriteName)
		{
			if (sprite == null) return;
			sprite.spriteName = strSpriteName;
		}

		/// <summary>
		/// Sets the atlas and the sprite. A null atlas means the resident atlas that holds the
		/// sprite, so callers can name resident icons without knowing their atlas.
		/// </summary>
		public static void SetSprite(UISprite sprite, string strSpriteName, UIAtlas atlas)
		{
			if (sprite == null) return;
			if (atlas == null) atlas = FindResidentAtlas(strSpriteName);
			if (atlas != null && sprite.atlas != atlas) sprite.atlas = atlas;
			sprite.spriteName = strSpriteName;
		}

		/// <summary>
		/// Returns false and leaves the sprite alone when the atlas is not there (yet).
		/// </summary>
		public static bool SetAtlas(UISprite sprite, UIAtlas atlas)
		{
			if (sprite == null) return false;
			if (atlas == null)
			{
				sprite.atlas = null;
				return false;
			}
			if (sprite.atlas != atlas) sprite.atlas = atlas;
			return true;
		}

		/// <summary>
		/// The question-mark icon, shown while a picture is not loaded.
		/// </summary>
		public static void SetQuestion(UISprite sprite)
		{
			SetSprite(sprite, SPRITE_NAME_QUESTION, null);
		}

		private const string SPRITE_NAME_QUESTION = "icon_question";

		private static readonly GuiManager.AtlasResource[] s_ResidentAtlasSearchOrder =
		{
			GuiManager.AtlasResource.ResidentAtlas,
			GuiManager.AtlasResource.ResidentAtlas2,
			GuiManager.AtlasResource.ResidentIcon,
			GuiManager.AtlasResource.ResidentAtlasSpline,
		};

		/// <summary>
		/// The first registered resident atlas that holds the sprite.
		/// </summary>
		public static UIAtlas FindResidentAtlas(string strSpriteName)
		{
			if (string.IsNullOrEmpty(strSpriteName)) return null;
			for (int i = 0; i < s_ResidentAtlasSearchOrder.Length; ++i)
			{
				UIAtlas atlas = GuiManager.Instance.GetAtlas(s_ResidentAtlasSearchOrder[i]);
				if (atlas != null && atlas.GetSprite(strSpriteName) != null) return atlas;
			}
			return null;
		}

		//----------------------------------------------------------------------
		//label

		public static void SetText(this UILabel label)
		{
			if (label == null) return;
			label.text = string.Empty;
		}

		/// <summary>
		/// Shows the text's display form. Unless bIsForce, an unchanged text is not written again,
		/// so labels updated every frame are not rebuilt every frame.
		/// </summary>
		public static void SetText(this UILabel label, GuiText text, bool bIsForce = false)
		{
			if (label == null) return;
			string str = text.GetDisplayText();
			if (!bIsForce && label.text == str) return;
			label.text = str;
		}

		/// <summary>
		/// Sets the text of a label inside a scroll view and moves the view back to its start.
		/// </summary>
		public static void SetScrollViewText(UILabel label, GuiText text)
		{
			if (label == null) return;
			SetText(label, text, true);
			UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(label.gameObject);
			if (scrollView != null) scrollView.ResetPosition();
		}

		/// <summary>
		/// The height of the printed text in whole pixels, rounded up.
		/// </summary>
		public static int GetTextHeight(UILabel label)
		{
			if (label == null) return 0;
			return Mathf.CeilToInt(label.printedSize.y);
		}

		/// <summary>
		/// A label of a message window gets the resident font when its prefab has none.
		/// </summary>
		public static void SetupLabel(UILabel label)
		{
			if (label == null) return;
			if (label.trueTypeFont == null)
			{
				label.trueTypeFont = GuiManager.Instance.GetFont(GuiManager.FontResource.DefaultFont);
			}
		}

		/// <summary>
		/// A one-line label that runs past its width instead of shrinking its text.
		/// </summary>
		public static void SetupElectricBulletinBoard(UILabel label)
		{
			if (label == null) return;
			label.overflowMethod = UILabel.Overflow.ResizeFreely;
			label.maxLineCount = 1;
		}

		//----------------------------------------------------------------------
		//button

		/// <summary>
		/// Wires the object named strButtonName (go itself or below it) to call strFunction on
		/// listener when clicked, and writes strButtonText (a text id or a text) into its label.
		/// Each call adds one more UIButtonMessage. Returns the button object.
		/// </summary>
		public static GameObject SetUpButton(GameObject search, GameObject listener, string strFunction, string strButtonText = "", string strButtonName = "Button")
		{
			if (search == null) return null;
			GameObject buttonObj = FindAllChildrenGameObject(search, strButtonName, true);
			if (buttonObj == null)
			{
				ConsoleLogWarning(MainLoop.IsTTY() ? "SetUpButton: button not found: " + GetObjectPath(search) + " " + strButtonName : string.Empty);
				return null;
			}
			UIButtonMessage message = buttonObj.AddComponent<UIButtonMessage>();
			message.target = listener;
			message.functionName = strFunction;
			message.trigger = UIButtonMessage.Trigger.OnClick;
			if (!string.IsNullOrEmpty(strButtonText))
			{
				SetText(buttonObj.GetComponentInChildren<UILabel>(), GetGuiText(strButtonText), true);
			}
			if (s_IgnoreButtonDisableColor)
			{
				SetIgnoreButtonDisableColor(buttonObj);
			}
			return buttonObj;
		}

		/// <summary>
		/// The sound the button plays when clicked; None silences it.
		/// </summary>
		public static void SetUpButtonSE(GameObject go, Constants.SoundEffectKind kind = Constants.SoundEffectKind.system_se_decision_01)
		{
			if (go == null) return;
			ExAttachComponent<ButtonSE>(go).m_Kind = kind;
		}

		/// <summary>
		/// Plays the set sound when NGUI sends the click to the button object.
		/// </summary>
		public class ButtonSE : MonoBehaviour
		{
			public Constants.SoundEffectKind m_Kind = Constants.SoundEffectKind.system_se_decision_01;

			void OnClick()
			{
				Api.PlaySE(m_Kind);
			}
		}

		/// <summary>
		/// Resizes the button's sprites and its collider.
		/// </summary>
		public static void SetUpButtonSize(GameObject go, Vector2 vSize)
		{
			if (go == null) return;
			UISprite[] sprites = go.GetComponentsInChildren<UISprite>(true);
			for (int i = 0; i < sprites.Length; ++i)
			{
				sprites[i].width = Mathf.CeilToInt(vSize.x);
				sprites[i].height = Mathf.CeilToInt(vSize.y);
			}
			BoxCollider[] colliders = go.GetComponentsInChildren<BoxCollider>(true);
			for (int i = 0; i < colliders.Length; ++i)
			{
				colliders[i].size = new Vector3(vSize.x, vSize.y, 0f);
			}
		}

		/// <summary>
		/// The buttons below go keep their normal colour while disabled.
		/// </summary>
		public static void SetIgnoreButtonDisableColor(GameObject go)
		{
			if (go == null) return;
			UIButton[] buttons = go.GetComponentsInChildren<UIButton>(true);
			for (int i = 0; i < buttons.Length; ++i)
			{
				buttons[i].disabledColor = buttons[i].defaultColor;
			}
		}

		public static void SetButtonEnable(this GameObject go, bool bIsEnable)
		{
			if (go == null) return;
			SetButtonEnable(go.GetComponentsInChildren<UIButton>(true), bIsEnable);
		}

		/// <summary>
		/// Switches the buttons' colliders and shows their normal or disabled colour.
		/// bImmediateColor also stops a colour tween still running on the button, so the new
		/// colour is not overwritten by it.
		/// </summary>
		public static void SetButtonEnable(UIButton[] buttons, bool bIsEnable = true, bool bImmediateColor = false)
		{
			if (buttons == null) return;
			for (int i = 0; i < buttons.Length; ++i)
			{
				UIButton button = buttons[i];
				if (button == null) continue;
				Collider col = button.gameObject.GetComponent<Collider>();
				if (col != null) col.enabled = bIsEnable;
				GameObject target = (button.tweenTarget != null) ? button.tweenTarget : button.gameObject;
				if (bImmediateColor)
				{
					TweenColor tween = target.GetComponent<TweenColor>();
					if (tween != null) tween.enabled = false;
				}
				SetColor(target.GetComponent<UIWidget>(), bIsEnable ? button.defaultColor : button.disabledColor);
			}
		}

		/// <summary>
		/// True while a touch is held on go or on something below it.
		/// </summary>
		public static bool IsPressed(GameObject go)
		{
			if (go == null) return false;
			for (int i = 0; i < UICamera.touchCount; ++i)
			{
				UICamera.MouseOrTouch touch = UICamera.GetTouch(i);
				if (touch == null || touch.pressed == null) continue;
				for (Transform t = touch.pressed.transform; t != null; t = t.parent)
				{
					if (t.gameObject == go) return true;
				}
			}
			return false;
		}

		//----------------------------------------------------------------------
		//tween

		/// <summary>
		/// Switches every tween below go off, inactive ones only with bIncludeInactive.
		/// </summary>
		public static void DisableTweens(GameObject go, bool bIncludeInactive = true)
		{
			if (go == null) return;
			UITweener[] tweens = go.GetComponentsInChildren<UITweener>(bIncludeInactive);
			for (int i = 0; i < tweens.Length; ++i)
			{
				tweens[i].enabled = false;
			}
		}

		/// <summary>
		/// Plays the tween group of the action on go and its children, after fDelay seconds.
		/// </summary>
		public static void PlayAction(this GameObject go, Constants.Action act, float fDelay = 0f)
		{
			if (go == null || act == Constants.Action.None) return;
			if (0f < fDelay)
			{
				UITweener[] tweens = go.GetComponentsInChildren<UITweener>(true);
				for (int i = 0; i < tweens.Length; ++i)
				{
					if (tweens[i].tweenGroup == (int)act) tweens[i].delay = fDelay;
				}
			}
			PlayTween(go, act, null, string.Empty);
		}

		/// <summary>
		/// Plays the tween group of the action; strCallWhenFinished is sent to callbackTarget (go
		/// when null) once it ends.
		/// </summary>
		public static void PlayTween(GameObject go, Constants.Action act, GameObject callbackTarget, string strCallWhenFinished)
		{
			if (go == null) return;
			UIPlayTween playTween = ExAttachComponent<UIPlayTween>(go);
			playTween.DisableTweens();
			GameObject receiver = callbackTarget ?? go;
			if (!string.IsNullOrEmpty(strCallWhenFinished))
			{
				playTween.onFinished.Add(new EventDelegate(() => receiver.SendMessage(strCallWhenFinished, SendMessageOptions.DontRequireReceiver)));
			}
			playTween.resetOnPlay = (act == Constants.Action.Show || act == Constants.Action.Hide);
			playTween.resetIfDisabled = false;
			playTween.tweenTarget = go;
			playTween.includeChildren = true;
			playTween.trigger = AnimationOrTween.Trigger.None;
			playTween.tweenGroup = (int)act;
			playTween.Play(true);
			// With no tween in the group nothing would ever finish, so the message goes at once.
			if (playTween.GetActiveTweenCount() == 0 && !string.IsNullOrEmpty(strCallWhenFinished))
			{
				receiver.SendMessage(strCallWhenFinished, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// True once no tween of the action's group below go is running.
		/// </summary>
		public static bool IsActionEnd(GameObject go, Constants.Action act)
		{
			if (go == null) return true;
			UITweener[] tweens = go.GetComponentsInChildren<UITweener>(true);
			for (int i = 0; i < tweens.Length; ++i)
			{
				if (tweens[i].tweenGroup == (int)act && tweens[i].enabled) return false;
			}
			return true;
		}

		/// <summary>
		/// Starts (from the beginning) or stops the tweens of the action's group below go.
		/// </summary>
		public static void SetWidgetTweenEnable(GameObject go, Constants.Action act, bool bIsEnable)
		{
			if (go == null) return;
			UITweener[] tweens = go.GetComponentsInChildren<UITweener>(true);
			for (int i = 0; i < tweens.Length; ++i)
			{
				if (tweens[i].tweenGroup != (int)act) continue;
				if (bIsEnable)
				{
					tweens[i].ResetToBeginning();
					tweens[i].PlayForward();
				}
				else
				{
					tweens[i].enabled = false;
				}
			}
		}

		public static void AddShowHideTween(GameObject go, float fTime)
		{
			AddShowHideTweenPosition(go, fTime);
			AddShowHideTweenAlpha(go, fTime);
		}

		/// <summary>
		/// Two alpha tweens, show (0 to 1) then hide (1 to 0), in the Show and Hide groups.
		/// </summary>
		public static void AddShowHideTweenAlpha(GameObject go, float fTime)
		{
			if (go == null) return;
			CreateDummyWidget(go);
			_AddTweenAlpha(go, Constants.Action.Show, 0f, 1f, fTime);
			_AddTweenAlpha(go, Constants.Action.Hide, 1f, 0f, fTime);
		}

		/// <summary>
		/// Two position tweens, shown in from SHOW_HIDE_TWEEN_OFFSET and hidden out to it.
		/// </summary>
		public static void AddShowHideTweenPosition(GameObject go, float fTime)
		{
			if (go == null) return;
			Vector3 pos = go.transform.localPosition;
			_AddTweenPosition(go, Constants.Action.Show, pos + SHOW_HIDE_TWEEN_OFFSET, pos, fTime);
			_AddTweenPosition(go, Constants.Action.Hide, pos, pos + SHOW_HIDE_TWEEN_OFFSET, fTime);
		}

		public static void RemoveShowHideTweenAlpha(GameObject go)
		{
			if (go == null) return;
			TweenAlpha[] tweens = go.GetComponents<TweenAlpha>();
			for (int i = 0; i < tweens.Length; ++i)
			{
				if (tweens[i].m_GuiAction == Constants.Action.Show || tweens[i].m_GuiAction == Constants.Action.Hide)
				{
					UnityEngine.Object.Destroy(tweens[i]);
				}
			}
		}

		private static void _AddTweenAlpha(GameObject go, Constants.Action act, float from, float to, float fTime)
		{
			TweenAlpha tween = go.AddComponent<TweenAlpha>();
			tween.from = from;
			tween.to = to;
			tween.duration = fTime;
			tween.tweenGroup = (int)act;
			tween.m_GuiAction = act;
			tween.enabled = false;
		}

		private static void _AddTweenPosition(GameObject go, Constants.Action act, Vector3 from, Vector3 to, float fTime)
		{
			TweenPosition tween = go.AddComponent<TweenPosition>();
			tween.from = from;
			tween.to = to;
			tween.duration = fTime;
			tween.method = UITweener.Method.EaseInOut;
			tween.tweenGroup = (int)act;
			tween.m_GuiAction = act;
			tween.enabled = false;
		}

		/// <summary>
		/// The looping reference tween that blinking tweens copy their phase from
		/// (GuiManager.SetUpTweenRef). It lives on an object of its own, so it changes nothing.
		/// </summary>
		public static UITweener CreateTweenRef(GameObject go)
		{
			GameObject refObj = GuiManager.Instance.CreateGameObject("__TweenRef");
			SetParent(refObj, go);
			TweenAlpha tween = refObj.AddComponent<TweenAlpha>();
			tween.from = 0f;
			tween.to = 1f;
			tween.duration = 1f;
			tween.style = UITweener.Style.PingPong;
			tween.enabled = true;
			return tween;
		}

		public static GuiTweenHsvColor CreateTweenHsvColor(GameObject go)
		{
			GuiTweenHsvColor tween = ExAttachComponent<GuiTweenHsvColor>(go);
			tween.style = UITweener.Style.Loop;
			tween.enabled = true;
			return tween;
		}

		//----------------------------------------------------------------------
		//parts made at run time

		/// <summary>
		/// A dimming sprite over the screen behind go's widgets. It sits below a root object that
		/// carries the show/hide alpha tweens, so the caller fades the root.
		/// </summary>
		public static UISprite CreateBlackBackSprite(GameObject go)
		{
			if (go == null) return null;
			GameObject root = GuiManager.Instance.CreateGameObject("__BlackBackRoot");
			SetParent(root, go);
			AddShowHideTweenAlpha(root, 0.25f);
			GameObject res = Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_FadeSprite.ToString());
			GameObject spriteObj = (res != null) ? Api.Instantiate(res) : GuiManager.Instance.CreateGameObject("__BlackBack");
			SetParent(spriteObj, root);
			UISprite sprite = ExAttachComponent<UISprite>(spriteObj);
			Vector2 screenSize = GetScreenSize();
			sprite.width = Mathf.CeilToInt(screenSize.x) + 2;
			sprite.height = Mathf.CeilToInt(screenSize.y) + 2;
			sprite.depth = GetSmallestWidgetDepth(go) - 1;
			sprite.color = new Color(0f, 0f, 0f, 0.5f);
			return sprite;
		}

		/// <summary>
		/// Gives go its own panel on the card-detail depth.
		/// </summary>
		public static UIPanel CreateCardDetailPanel(GameObject go)
		{
			if (go == null) return null;
			UIPanel panel = ExAttachComponent<UIPanel>(go);
			panel.depth = GuiManager.Instance.GetPanelDepth(Constants.PanelKind.CardDetail);
			return panel;
		}

		/// <summary>
		/// The top depth of the card-detail band, above every card-detail panel.
		/// </summary>
		public static int GetCardDetailPanelDepthHigh()
		{
			return GuiManager.Instance.GetPanelDepth(Constants.PanelKind.CardDetail + 1) - 1;
		}

		/// <summary>
		/// A drag-drop root with its own panel below go, where dragged items are drawn.
		/// </summary>
		public static void CreateDragDropRoot(GameObject go, int iDepth)
		{
			if (go == null) return;
			GameObject root = GuiManager.Instance.CreateGameObject("__DragDropRoot");
			SetParent(root, go);
			root.AddComponent<UIPanel>().depth = iDepth;
			root.AddComponent<UIDragDropRoot>();
		}

		/// <summary>
		/// A screen-sized collider below go that catches the drags no widget takes.
		/// </summary>
		public static GuiCollisionMask CreateMouseDragEvent(GameObject go)
		{
			if (go == null) return null;
			return GuiManager.Instance.CreateCollisionMask(go, false);
		}

		//----------------------------------------------------------------------
		//screen

		/// <summary>
		/// The layout size the screens are authored for.
		/// </summary>
		public static Vector2 GetFullHDSize()
		{
			return GuiManager.Instance.IsLandScape ? new Vector2(1920f, 1080f) : new Vector2(1080f, 1920f);
		}

		/// <summary>
		/// The visible size in GUI units, as NGUIUtilScalableUIRoot sets up the root: the full-HD
		/// height, grown when the screen is relatively taller, and the width that follows.
		/// </summary>
		public static Vector2 GetScreenSize()
		{
			Vector2 fullHD = GetFullHDSize();
			if (Screen.width <= 0 || Screen.height <= 0) return fullHD;
			float height = fullHD.y;
			float ratio = (Screen.height * fullHD.x) / (Screen.width * fullHD.y);
			if (1f < ratio) height *= ratio;
			return new Vector2(height * Screen.width / Screen.height, height);
		}

		/// <summary>
		/// A GUI position (screen centre at 0) as 0..1 across the screen.
		/// </summary>
		public static Vector2 ConvRangeZeroToOne(Vector2 vGuiPos)
		{
			Vector2 screenSize = GetScreenSize();
			return new Vector2(vGuiPos.x / screenSize.x + 0.5f, vGuiPos.y / screenSize.y + 0.5f);
		}

		/// <summary>
		/// The screen pixel position of a GUI world position.
		/// </summary>
		public static Vector3 NGuiToScreenPos(Vector2 vWorldPos)
		{
			Camera cam = GuiManager.Instance.GetCamera();
			if (cam == null) return Vector3.zero;
			return cam.WorldToScreenPoint(new Vector3(vWorldPos.x, vWorldPos.y, 0f));
		}

		/// <summary>
		/// A touch position in pixels as a GUI position (screen centre at 0); false off screen.
		/// </summary>
		public static bool GetMousePosToGuiPos(Vector2 vScreenPos, out Vector2 vGuiPos)
		{
			vGuiPos = Vector2.zero;
			if (Screen.width <= 0 || Screen.height <= 0) return false;
			if (vScreenPos.x < 0f || vScreenPos.y < 0f || Screen.width < vScreenPos.x || Screen.height < vScreenPos.y) return false;
			Vector2 screenSize = GetScreenSize();
			vGuiPos = new Vector2((vScreenPos.x / Screen.width - 0.5f) * screenSize.x, (vScreenPos.y / Screen.height - 0.5f) * screenSize.y);
			return true;
		}

		/// <summary>
		/// The GUI world position over a 3D point: target plus vOffset3D, seen by the view camera,
		/// then moved by vOffsetGui GUI units. False when the point is behind the camera.
		/// </summary>
		public static bool GetWorldGuiPos(out Vector3 vPos, Transform target, Vector3 vOffset3D, Vector2 vOffsetGui = default(Vector2))
		{
			vPos = Vector3.zero;
			if (target == null) return false;
			return GetWorldGuiPos(out vPos, target.position + vOffset3D, vOffsetGui);
		}

		/// <summary>
		/// The same for a world point.
		/// </summary>
		public static bool GetWorldGuiPos(out Vector3 vPos, Vector3 vWorldPos, Vector2 vOffsetGui = default(Vector2))
		{
			vPos = Vector3.zero;
			GameObject viewCameraObj = Ixrelin.Renderer.CameraManager.GetInstance().GetViewCameraGameObject();
			Camera viewCamera = (viewCameraObj != null) ? viewCameraObj.GetComponent<Camera>() : null;
			Camera guiCamera = GuiManager.Instance.GetCamera();
			if (viewCamera == null || guiCamera == null) return false;
			Vector3 viewport = viewCamera.WorldToViewportPoint(vWorldPos);
			if (viewport.z < 0f) return false;
			Vector2 screenSize = GetScreenSize();
			vPos = guiCamera.ViewportToWorldPoint(new Vector3(viewport.x + vOffsetGui.x / screenSize.x, viewport.y + vOffsetGui.y / screenSize.y, 0f));
			return true;
		}

		/// <summary>
		/// Moves go over target (see GetWorldGuiPos); false, with go left where it was, when
		/// the point cannot be placed.
		/// </summary>
		public static bool SetTransformGuiPos(GameObject go, Transform target, Vector3 vOffset3D, Vector2 vOffsetGui)
		{
			Vector3 vPos;
			if (go == null || !GetWorldGuiPos(out vPos, target, vOffset3D, vOffsetGui)) return false;
			go.transform.position = vPos;
			return true;
		}

		/// <summary>
		/// The GUI world position for a width x height window at a GUI position, moved so the
		/// whole window stays on screen. bIsTop puts the window above the position, fOffsetY
		/// higher still; with s_InsideScreenWithTab the main menu's tab column is kept clear.
		/// </summary>
		public static Vector3 GetInsideScreenPos(Vector2 vGuiPos, float fWidth, float fHeight, Vector2? vOffset = null, bool bIsTop = false, float fOffsetY = 0f)
		{
			Vector2 screenSize = GetScreenSize();
			Vector2 pos = vGuiPos;
			if (vOffset.HasValue) pos += vOffset.Value;
			if (bIsTop) pos.y += fHeight * 0.5f + fOffsetY;

			float minX = -screenSize.x * 0.5f + fWidth * 0.5f;
			float maxX = screenSize.x * 0.5f - fWidth * 0.5f;
			if (s_InsideScreenWithTab)
			{
				if (GuiManager.Instance.IsMainMenuLeft) minX += GuiManager.MARGIN_TAB_X;
				else maxX -= GuiManager.MARGIN_TAB_X;
			}
			float minY = -screenSize.y * 0.5f + fHeight * 0.5f;
			float maxY = screenSize.y * 0.5f - fHeight * 0.5f;
			pos.x = (maxX < minX) ? (minX + maxX) * 0.5f : Mathf.Clamp(pos.x, minX, maxX);
			pos.y = (maxY < minY) ? (minY + maxY) * 0.5f : Mathf.Clamp(pos.y, minY, maxY);

			Camera guiCamera = GuiManager.Instance.GetCamera();
			if (guiCamera == null) return new Vector3(pos.x, pos.y, 0f);
			Vector2 viewport = ConvRangeZeroToOne(pos);
			return guiCamera.ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, 0f));
		}

		/// <summary>
		/// Cubic Hermite curve from p0 (tangent m0) to p1 (tangent m1) at t in 0..1.
		/// </summary>
		public static void GetHermitePos(out Vector3 vPos, Vector3 p0, Vector3 m0, Vector3 p1, Vector3 m1, float t)
		{
			float t2 = t * t;
			float t3 = t2 * t;
			vPos = (2f * t3 - 3f * t2 + 1f) * p0 + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * p1 + (t3 - t2) * m1;
		}

		//----------------------------------------------------------------------
		//colour

		public static Color GetColor(int r, int g, int b, int a)
		{
			return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
		}

		//----------------------------------------------------------------------
		//platform

		public static bool IsIOS()
		{
			return GuiManager.Instance.IsIOS;
		}

		public static bool IsJP()
		{
			return GuiManager.Instance.IsJP;
		}

		//----------------------------------------------------------------------
		//sound

		/// <summary>
		/// The decision sound, or the cancel sound for a refused choice.
		/// </summary>
		public static void PlayDecideSE(bool bIsDecide = true)
		{
			Api.PlaySE(bIsDecide ? Constants.SoundEffectKind.system_se_decision_01 : Constants.SoundEffectKind.system_se_cancel_01);
		}

		public static void PlaySelectSE()
		{
			Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		}

		//----------------------------------------------------------------------
		//task

		/// <summary>
		/// True while the task runs; a finished task's id is cleared to 0.
		/// </summary>
		public static bool IsExistTaskId(ref uint taskId)
		{
			if (taskId != 0 && Ixrelin.App.Api.IsExistTaskId(taskId)) return true;
			taskId = 0;
			return false;
		}

		//----------------------------------------------------------------------
		//singleton products

		/// <summary>
		/// Creates the one product of type T. It is named after the type, so only one can exist.
		/// </summary>
		public static Api.GuiHandle CreateSingleton<T>(GuiManager.ResourcePack pack, string subRes, Constants.SortId sortId = Constants.SortId.Default, Api.CreateInstanceArg arg = null) where T : GuiProduct
		{
			if (arg == null) arg = new Api.CreateInstanceArg(sortId);
			arg.m_SortId = sortId;
			arg.m_AddComponentType = typeof(T);
			return GuiManager.Instance.CreateInstance(pack, subRes, typeof(T).Name, arg);
		}

		public static void DestroySingleton<T>() where T : GuiProduct
		{
			T product = GuiManager.Instance.GetProduct<T>();
			if (product != null) Api.DestroyProduct(product.Handle);
		}

		public static bool IsExistSingleton<T>() where T : GuiProduct
		{
			return GuiManager.Instance.GetProduct<T>() != null;
		}

		//----------------------------------------------------------------------
		//message box

		/// <summary>
		/// Polled every frame. Creates the box on the first call (when texts are given) and returns
		/// -1 until it is answered; then the handle is cleared and the chosen button index is
		/// returned once.
		/// </summary>
		public static int CheckMessageBox(ref Api.GuiHandle handle, string strTitleTextId = null, string strTextId = null,
			GuiMessageBox.Buttons buttons = GuiMessageBox.Buttons.OK, GuiMessageBox.Skin skin = GuiMessageBox.Skin.Default,
			bool bShowBlackBack = false, Constants.SoundEffectKind[] buttonClickSEs = null,
			Constants.SoundEffectKind windowInSE = Constants.SoundEffectKind.system_se_window_in)
		{
			if (handle == null)
			{
				if (strTitleTextId == null && strTextId == null) return -1;
				GuiMessageBox.Param param = new GuiMessageBox.Param(buttons, strTitleTextId ?? string.Empty, strTextId ?? string.Empty, skin, Constants.SortId.MessageBox, bShowBlackBack, buttonClickSEs);
				param.m_WindowInSE = windowInSE;
				handle = Api.CreateMessageBox(param);
				return -1;
			}
			int result = Api.GetMessageBoxResult(handle);
			if (result != -1) handle = null;
			return result;
		}
	}
}
