/*
 * A static battle camera: Init places Eye and Aim once, and because Start and Update do nothing,
 * the view stays where it was placed.
 */
namespace Ixrelin.Battle
{
	using UnityEngine;
	using Ixrelin.DataSheet;
	using Ixrelin.Renderer;
	using Ixrelin.Field;

	public class BattleCameraFixPoint : BattleCameraBase
	{
		public BattleCameraFixPoint()
		{
		}

		public void Init(Vector3 eyePos, Vector3 aimPos)
		{
			this.Eye = eyePos;
			this.Aim = aimPos;
		}

		public override void Start()
		{
		}

		public override void Update()
		{
		}
	}
}
