/*
 * Creates one instance of a prefab as a child of this object, either during Awake or on the first
 * CreateInstance call. The instance takes either this object's local pose, with this object reset
 * to identity, or its own prefab pose. Its root is moved to the menu layer, and the optional depth
 * offset is added to all of its widgets once.
 */
using UnityEngine;
using Ixrelin.Gui;

/// <summary>
/// プレファブのコントローラーのインスタンス作成を管理する
/// </summary>
public class GuiBattleControlReference : MonoBehaviour {

	[SerializeField]
	private GameObject referenceObject;

	[SerializeField]
	private int depthOffset = 0;

	[SerializeField]
	private bool createInstanceOnAwake = true;

	[SerializeField]
	private bool copyTransformToInstance = false;

	private GameObject instanceObject = null;

	/// <summary>
	/// インスタンスを取得する
	/// </summary>
	public GameObject Instance {
		get { return this.instanceObject; }
	}

	/// <summary>
	/// インスタンスの深度に加算する値を取得/設定する
	/// </summary>
	public int DepthOffset {
		get { return this.depthOffset; }
		set { this.depthOffset = value; }
	}

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake() {

		if( this.createInstanceOnAwake ) {
			this.CreateInstance();
		}
	}


	/// <summary>
	/// インスタンスを生成する
	/// </summary>
	public GameObject CreateInstance() {

		// Later calls return the existing instance unchanged.
		if( ( this.instanceObject == null ) ) {

			this.instanceObject = Object.Instantiate<GameObject>( this.referenceObject );
			this.instanceObject.name = "Instance";
			// Only the root object's layer is set; children keep their prefab layers.
			this.instanceObject.layer = Ixrelin.Gui.Api.GetMenuLayer();

			// This object's local pose moves onto the instance and this object is reset. An object
			// at local (0, 100, 0) ends at the origin, with the instance at (0, 100, 0) beneath
			// it, so the instance sits where this object was.
			if( this.copyTransformToInstance ) {
				Vector3 localPosition = this.transform.localPosition;
				Quaternion localRotation = this.transform.localRotation;
				Vector3 localScale = this.transform.localScale;
				
				this.instanceObject.transform.SetParent( this.transform, false );
				this.instanceObject.transform.localPosition = localPosition;
				this.instanceObject.transform.localRotation = localRotation;
				this.instanceObject.transform.localScale = localScale;
				
				this.transform.localPosition = Vector3.zero;
				this.transform.localRotation = Quaternion.identity;
				this.transform.localScale = Vector3.one;
			}
			else {
				// The instance keeps the prefab's own local position, rotation and scale, now
				// relative to this object.
				Vector3 localPosition = this.instanceObject.transform.localPosition;
				Quaternion localRotation = this.instanceObject.transform.localRotation;
				Vector3 localScale = this.instanceObject.transform.localScale;
				
				this.instanceObject.transform.SetParent( this.transform, false );
				this.instanceObject.transform.localPosition = localPosition;
				this.instanceObject.transform.localRotation = localRotation;
				this.instanceObject.transform.localScale = localScale;
			}

			// The offset is applied once at creation; changing DepthOffset later does not touch an
			// existing instance.
			if( this.depthOffset != 0 ) {
				UIWidget[] widgets = this.instanceObject.GetComponentsInChildren<UIWidget>( true );
				for( int i = 0; i < widgets.Length; ++i ) {
					widgets[i].depth += this.depthOffset;
				}
			}
		}

		return this.instanceObject;
	}

	/// <summary>
	/// ギズモ表示
	/// </summary>
	private void OnDrawGizmos() {

	}
}
