/*
 * Tints the image through a ColorGrade component whose colour follows a gradient over the effect's
 * progress. The colour starts at mid grey with zero alpha, and the component is disabled when the
 * effect finishes.
 */
using UnityEngine;
using Ixrelin.Effect;
using Ixrelin.Renderer;

public class VfxColorGrade : VfxBaseControl
{
	[Separator]
	public Gradient gradient;
    
	private ColorGrade colorGrade;
	
	/// <summary>
	/// Gives new components a grey default gradient built from the render utility's key arrays.
	/// </summary>
	private VfxColorGrade()
	{
		gradient = new Gradient ();
        gradient.SetKeys(RenderUtility.GetInstance().GetGrayGradientColorKeyArray(), RenderUtility.GetInstance().GetGrayGradientAlphaKeyArray());
   }
    
	protected override void OnConstruct()
	{
		colorGrade = gameObject.AddComponent<ColorGrade>();
        colorGrade.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.0f));
		colorGrade.SetControlSectionType( Ixrelin.Renderer.RenderContext.ControlSectionType.Effect );
	}
	
	protected override void OnFinish()
	{
		if( colorGrade )
		{
			colorGrade.enabled = false;
		}
	}
	
	protected override void OnUpdate(float fDeltaTime)
	{
		// Samples the gradient at ElapsedRate, so the colour runs from the gradient's start to its
		// end over the duration.
		colorGrade.SetColor(gradient.EvaluateInFloat(ElapsedRate));
	}
}
