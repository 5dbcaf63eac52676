/*
 * Drives the facial bones every frame from facial animation assets: blinking, expression changes
 * with a cross-fade, and lip-sync clips chained together to fill a requested talk length. Init
 * finds the twelve bone transforms once, and ReloadResource picks the expression clip and the
 * lip-sync clips out of the prefab's scriptable data. Until ReloadResource has found them,
 * LateUpdate does no facial work. LateUpdate first writes the expression pose to each bone, using
 * the blink amount as the blend toward each expression's second frame; lip-sync then overwrites or
 * blends bones from index 5 onward. StartLipsync builds the play list, and LateUpdate consumes it
 * and clears it once it is used up.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Common;
using Ixrelin.App;
using Ixrelin.Loader;


namespace Ixrelin.Motion
{
	public class FacialController : MonoBehaviour
    {
        public FacialAsset facialAsset;

        /// <summary>
        /// The order here indexes both facialTransforms and each FacialAnimation's nodes array.
        /// Lip-sync touches only index 5 onward, that is L_cor through R_Dlip.
        /// </summary>
        private static string[] facialNodeNames = new string[]
        {
            "L_brow",
            "R_brow",
            "C_Ulid",
            "L_eye",
            "R_eye",
            "L_cor",
            "R_cor",
            "L_Ulip",
            "R_Ulip",
            "C_jaw",
            "L_Dlip",
            "R_Dlip",
        };

        public static string[] FacialNodeNames
        {
            get
            {
                return facialNodeNames;
            }
        }

		// Facial data container
		private FacialAnimation facialExpressionAnimation;
		private List<FacialAnimation> lipsyncAnimations;
		
		public FacialExpressionType FacialExpression
		{
			get
			{
				return facialExpressionType;
			}
		}
		
		public FacialExpressionType LastFacialExpression
		{
			get
			{
				return lastFacialExpressionType;
			}
		}
		
		public float FacialExpressionTime
		{
			get
			{
				return facialExpressionTime;
			}
		}
		
		public FacialAnimation FacialExpressionAnimation
		{
			get
			{
				return facialExpressionAnimation;
			}
		}
		
		public List<FacialAnimation> LipsyncAnimations
		{
			get
			{
				return lipsyncAnimations;
			}
		}
		
		/// <summary>
		/// Returns null when no lip-sync is playing or when the play index has run past the end of
		/// the list.
		/// </summary>
		public FacialAnimation CurrentLipsyncAnimation
		{
			get
			{
				if(0 <= lipsyncPlayIndex && lipsyncPlayIndex < lipsyncPlayDataList.Count){
					return lipsyncPlayDataList[lipsyncPlayIndex].lipsync;
				}else{
					return null;
				}
			}
		}
			
		// Facial controller works properness or not. for debug
		private bool enableBlinking = true;
		private bool enableFacialExpression = true;	
		private bool enableLipsync = true;
		
		private FacialExpressionType facialExpressionType = FacialExpressionType.Normal;
		private FacialExpressionType lastFacialExpressionType = FacialExpressionType.Normal;
		private bool closeEyes = false;
		private float facialExpressionTime = 0.0f;
		
		/// <summary>
		/// One entry of the lip-sync play list: a clip, and the rate at which its 30 fps timeline
		/// advances.
		/// </summary>
		private struct LipsyncPlayData
		{
			public FacialAnimation lipsync;
			public float playSpeed;
		};
		/// <summary>
		/// This is -1 until the first StartLipsync. After that it can equal the list count for one
		/// frame when the last clip has run out, which LateUpdate treats as finished.
		/// </summary>
		private int lipsyncPlayIndex = -1;
		/// <summary>
		/// A negative value counts up toward the next blink; a value from 0 to blinkRate means a
		/// blink is in progress.
		/// </summary>
		private float currentBlinkTime = 0;
		/// <summary>
		/// The length in seconds of the shortest lip-sync clip. StartLipsync keeps adding whole
		/// clips while more than this remains.
		/// </summary>
		private float lipsyncToleranceTime = 0;
		
		private float lipsyncCurrentTime = 0;
		private float talkTime = 0;
		
		private List<LipsyncPlayData> lipsyncPlayDataList = new List<LipsyncPlayData>(8);
		

		// facial transforms.
		private Transform[] facialTransforms = new Transform[facialNodeNames.Length];
		
		/// <summary>
		/// With a Character, lookup goes through GetBoneTransform; otherwise each name takes the
		/// first matching transform in the hierarchy. LateUpdate only reads the cached array and
		/// never searches again.
		/// </summary>
		public void Init()
		{
			// サーチにはいくらかコストがかかるので一度させばあとは配列のインデックスを使用してください
			Character character = gameObject.GetComponent<Character>();
			if(character != null)
			{
				for(int i = 0; i < facialNodeNames.Length; ++i)
				{
					facialTransforms[i] = character.GetBoneTransform(facialNodeNames[i]);
				}
			}
			else
			{
				Transform[] transformList = gameObject.GetComponentsInChildren<Transform>();
				for(int i = 0; i < facialNodeNames.Length; ++i)
				{
					for(int j = 0; j < transformList.Length; ++j)
					{
						if(transformList[j].name == facialNodeNames[i])
						{
							facialTransforms[i] = transformList[j];
							break;
						}
					}
				}
			}

			// Clip lookup does not depend on the transforms, so ReloadResource can also be called
			// on its own after facialAsset changes.
			ReloadResource();
		}

        void LateUpdate()
        {
			if(facialAsset == null) 
			{
				return;
			}

			// 表情 常時アニメーションするには直接AnimationContollerに繋げてください
			if(facialExpressionAnimation != null) 
			{
				// blink
				float blendRate = 0.0f;
				if (enableBlinking && facialAsset.blinkRate > 0.0f)
				{
					currentBlinkTime += App.Api.GetPreciseTime().GetSecond();
					if (currentBlinkTime > 0)
					{
						// Example with blinkRate 0.4: the eyes close over the first 0.133 s as the
						// blend rises from 0 to 1, then reopen over the remaining 0.267 s as it
						// falls from 1 to 0.
						float blinkTime = facialAsset.blinkRate / 3.0f;
						float waitTime  = facialAsset.blinkRate - blinkTime;
						if (currentBlinkTime < blinkTime)
						{
							blendRate = currentBlinkTime / blinkTime;
						}
						else if (currentBlinkTime < facialAsset.blinkRate)
						{
							blendRate = 1.0f - (currentBlinkTime - blinkTime) / waitTime;
						}
						else
						{
							// 瞬きの終了
							float interval = facialAsset.GetBlinkInterval();
							// Subtracts the blink length and a fresh random wait, carrying over
							// any overshoot. If the result is still zero or more, as after a very
							// large frame delta, the whole wait starts again from -interval.
							currentBlinkTime = currentBlinkTime - facialAsset.blinkRate - interval;
							if (currentBlinkTime >= 0)
							{
								currentBlinkTime = -interval;
							}
						}
					}
				}

				// Forced closed eyes override the blink amount, but the blink clock keeps running
				// underneath while blinking is enabled.
				if(closeEyes)
				{
					blendRate = 1.0f;
				}

                // face animation
				if (enableFacialExpression)
				{
					// At 0 only the current expression shows. Values toward 1 weight the previous
					// expression, which fades out over facialExpressionInterpTime.
					float expressionBlendRate = 0.0f;
	                if (facialExpressionType != lastFacialExpressionType)
	                {
	                    facialExpressionTime += App.Api.GetPreciseTime().GetSecond();

	                    // 前回から俺の表情に推移する時間を超えたらOK
	                    if (facialExpressionTime < facialAsset.facialExpressionInterpTime)
	                    {
							// Example: an interp time of 0.5 s with 0.1 s elapsed gives 0.8, so
							// the pose is 80% the previous expression. With an interp time of 0
							// the comparison fails at once and the switch completes without any
							// division.
							expressionBlendRate = 1.0f - facialExpressionTime / facialAsset.facialExpressionInterpTime;
	                    }
	                    else
	                    {
	                        lastFacialExpressionType = facialExpressionType;
	                        facialExpressionTime = 0.0f;
	                    }
	                }

	                //　表情の時間
	                for (int i = 0; i < facialNodeNames.Length; ++i)
	                {
	                    Transform tn = facialTransforms[i];
						if(tn == null){
							continue;
						}
	                    Vector3 translation; Quaternion rotation; Vector3 scaling;
	                    // The same blink blend is applied to both expressions, so blinking carries
	                    // on through a cross-fade.
	                    facialAsset.EvaluateExpression(facialExpressionAnimation.nodes[i], facialExpressionType, blendRate, out translation, out rotation, out scaling);

	                    if (expressionBlendRate > 0.0f)
	                    {
	                        Vector3 lastTranslation; Quaternion lastRotation; Vector3 lastScaling;
	                        facialAsset.EvaluateExpression(facialExpressionAnimation.nodes[i], lastFacialExpressionType, blendRate, out lastTranslation, out lastRotation, out lastScaling);
	
	                        translation = Vector3.Lerp(translation, lastTranslation, expressionBlendRate);
	                        rotation = Quaternion.Lerp(rotation, lastRotation, expressionBlendRate);
	                        scaling = Vector3.Lerp(scaling, lastScaling, expressionBlendRate);
	                    }

	                    tn.localPosition = translation;
	                    tn.localRotation = rotation;
	                    tn.localScale = scaling;
	                }
				}
			}

			// 口パク 常時アニメーションするには直接AnimationContollerに繋げてください
			if(lipsyncPlayDataList.Count > 0) {

				// playSpeed scales how fast clip time advances, while talkTime counts real elapsed
				// seconds on its own.
				lipsyncCurrentTime += App.Api.GetDeltaTime() * lipsyncPlayDataList[lipsyncPlayIndex].playSpeed;
                talkTime += App.Api.GetDeltaTime();

				// totalFrameCount / 30 is the clip's length in seconds of clip time.
				if(lipsyncCurrentTime > lipsyncPlayDataList[lipsyncPlayIndex].lipsync.totalFrameCount / 30) {
					do {
						// Moves to the next clip, carrying over the leftover time, and repeats
						// while the leftover is still longer than that clip. Stopping at the end
						// of the list leaves the index equal to Count.
						lipsyncCurrentTime -= lipsyncPlayDataList[lipsyncPlayIndex].lipsync.totalFrameCount / 30 / lipsyncPlayDataList[lipsyncPlayIndex].playSpeed;
						++lipsyncPlayIndex;
						if(lipsyncPlayIndex >= lipsyncPlayDataList.Count) {
							break;
						}
					} while(lipsyncCurrentTime > lipsyncPlayDataList[lipsyncPlayIndex].lipsync.totalFrameCount / 30);
				}
				
				// An index past the end, or lip-sync being disabled, leads to the else branch,
				// which clears the list and so ends the talk.
				if(enableLipsync && lipsyncPlayIndex < lipsyncPlayDataList.Count) {

					float curLength = lipsyncPlayDataList[lipsyncPlayIndex].lipsync.totalFrameCount / 30; // sec
					float blendRate = 0.0f;
					// A single clip gets no fade. With more than one clip, the first fades in over
					// lipsyncStartBlendTime and the last fades out over lipsyncEndBlendTime.
					if(lipsyncPlayDataList.Count != 1) {
						if(lipsyncPlayIndex == lipsyncPlayDataList.Count - 1 && (curLength - lipsyncCurrentTime) < facialAsset.lipsyncEndBlendTime) {
							// Example: an end blend of 0.1 s with 0.025 s left gives 1 - 0.25 =
							// 0.75, so 75% of the pose already on the bone is kept.
							blendRate = 1.0f - Mathf.Clamp01((curLength - lipsyncCurrentTime)/*残り秒数*/ / facialAsset.lipsyncEndBlendTime/*遷移時間*/);
						}else if(lipsyncPlayIndex == 0 && lipsyncCurrentTime < facialAsset.lipsyncStartBlendTime) {
							blendRate = 1.0f - Mathf.Clamp01(lipsyncCurrentTime/*経過時間*/ / facialAsset.lipsyncStartBlendTime/*遷移時間*/);
						}
					}
					
					// A blend of exactly 1 leaves the pose already on the bone untouched and skips
					// evaluation.
					if(blendRate < 1.0f) {
						float time = lipsyncCurrentTime * 30;

						// Starting at 5 leaves the brows, upper lid and eyes under expression and
						// blink control.
						for (int i=5; i<facialNodeNames.Length; ++i)
				        {
							Transform tn = facialTransforms[i];
							if(tn == null){
								continue;
							}
							Vector3 translation, scaling;
							Quaternion rotation;
							
							lipsyncPlayDataList[lipsyncPlayIndex].lipsync.nodes[i].Evaluate(time, out translation, out rotation, out scaling);
							
							if (blendRate == 0.0f) {
								tn.localPosition = translation;
								tn.localRotation  = rotation;
								tn.localScale     = scaling;
							}
							else {
								// Here blendRate is the weight kept from the pose already on the
								// bone, which is usually this frame's expression pose.
								tn.localPosition = Vector3.Lerp(translation, tn.localPosition, blendRate);
								
								tn.localRotation = Quaternion.Lerp(rotation, tn.localRotation, blendRate);
								
								tn.localScale = Vector3.Lerp(scaling, tn.localScale, blendRate);
							}		
						}
					}
				}
				else {
					lipsyncPlayDataList.Clear();
				}
			}
        }
		
		/// <summary>
		/// Datal連の再読み込み
		/// </summary>
		public void ReloadResource()
		{
			// Both references are cleared first, so a missing asset, prefab or resource component
			// leaves expressions and lip-sync inactive.
			facialExpressionAnimation = null;
			lipsyncAnimations = null;
			if(facialAsset != null && facialAsset.facialPrefab != null) {
				// initialize blinking
				currentBlinkTime = -facialAsset.GetBlinkInterval();
				
				// get all facial data
				ScriptableResourceComponent srComponent = facialAsset.facialPrefab.GetComponent<ScriptableResourceComponent>();
				if(srComponent != null) {
					lipsyncAnimations = new List<FacialAnimation>();
					
	                // facial key
	                for (int i = 0; i < srComponent.scriptableData.Length; ++i)
	                {
						if(srComponent.scriptableData[i] != null) {
		                    // Only the first asset named f_facialparam becomes the expression
		                    // clip. Assets whose names start with f_faciallip1 become lip-sync
		                    // candidates, and all others are ignored.
		                    if (facialExpressionAnimation == null && srComponent.scriptableData[i].name == "f_facialparam")
		                    {
		                        facialExpressionAnimation = (FacialAnimation)srComponent.scriptableData[i];
		                    }
		                    else if (srComponent.scriptableData[i].name.StartsWith("f_faciallip1"))
		                    {
		                        lipsyncAnimations.Add((FacialAnimation)srComponent.scriptableData[i]);
		                    }
						}
	                }
	
					// lipsync
	                lipsyncToleranceTime = float.MaxValue;
	                for (int i = 0; i < lipsyncAnimations.Count; ++i)
	                {
	                    float sec = lipsyncAnimations[i].totalFrameCount / 30.0f;
	                    if (sec < lipsyncToleranceTime)
	                    {
	                        lipsyncToleranceTime = sec;
	                    }
	                }
				}
			}
		}

		/// <summary>
		/// 感情アニメーションの変更
		/// </summary>
		public void ChangeFacialExpression(FacialExpressionType type)
        {
            // Only a real change restarts the cross-fade: the expression being replaced becomes
            // the one faded out, and the timer restarts at 0.
            if (facialExpressionType != type)
            {
                lastFacialExpressionType = facialExpressionType;
                facialExpressionType = type;
				facialExpressionTime = 0.0f;
            }
        }
		
		public bool IsLipsyncing
		{
			get
			{
				return lipsyncPlayDataList.Count > 0;
			}
		}
		
        public float TalkTime
        {
            get
            {
                return talkTime;
            }
        }

		/// <summary>
		/// Builds the play list for a talk of the given seconds. Random whole clips are added at
		/// normal speed while more than the shortest clip's length remains, then one clip is
		/// speed-adjusted to fill the rest.
		/// </summary>
		public void StartLipsync(float time)
		{
			// 表情ファイルは30fps固定
			lipsyncPlayDataList.Clear();	// 前回のもは使わない
			if(lipsyncAnimations == null || lipsyncAnimations.Count == 0)
			{
				return;
			}
			const float baseFps = 30.0f;
			float frame = time * baseFps;
			float lipSyncToleranceFrame = lipsyncToleranceTime * baseFps;
			
			// まずは全削りを行います。
            while (frame > lipSyncToleranceFrame)
            {
                // Picks a random clip; one longer than the remaining frames is skipped and another
                // is drawn. The loop can still make progress because the shortest clip always fits
                // while the loop runs.
                int idx = (int)(lipsyncAnimations.Count * Common.Random.GetInstance().GetSingleFloat());
				if(lipsyncAnimations[idx].totalFrameCount <= frame)
				{
					LipsyncPlayData plData;
					plData.lipsync = lipsyncAnimations[idx];
					plData.playSpeed = 1.0f;
					lipsyncPlayDataList.Add(plData);
                    frame -= lipsyncAnimations[idx].totalFrameCount;
                }
            }
			
            // 残りを伸縮するフレーム分を再生する
			if(frame > 0.0f)
			{
				// Accepts a speed-up of under 4x when no whole clip was added, otherwise under 2x.
				// If no clip qualifies, the remainder is left without lip-sync.
				float width = lipsyncPlayDataList.Count == 0 ? 4 : 2;
                int randstart = (int)(lipsyncAnimations.Count * Common.Random.GetInstance().GetSingleFloat());
                for (int i = 0; i < lipsyncAnimations.Count; ++i)
                {
                    int idx = (randstart + i) % lipsyncAnimations.Count;
                    // Speed is clip frames over remaining frames, so the clip ends exactly on
                    // time. Example: with 60 frames requested and clips of 20 and 45 frames, the
                    // loop may add the 45, leaving 15; the 20-frame clip then plays at 20 / 15 =
                    // 1.33, and the 45-frame clip is rejected at 3.
                    float speed = (lipsyncAnimations[idx].totalFrameCount / frame);
					if(speed < width)
					{
						LipsyncPlayData plData;
						plData.lipsync = lipsyncAnimations[idx];
						plData.playSpeed = speed;
						lipsyncPlayDataList.Add(plData);
						break;
					}
                }
			}
			// Playback restarts at the first entry; an empty list means LateUpdate skips lip-sync
			// entirely.
			lipsyncCurrentTime = 0.0f;
			lipsyncPlayIndex  = 0;
			talkTime = 0.0f;
		}

		/// <summary>
		/// Emptying the list is what ends playback in LateUpdate.
		/// </summary>
		public void StopLipsync()
		{
			lipsyncPlayDataList.Clear();
			talkTime = 0;
		}
		
		public bool EnableBlinking
		{
			get
			{
				return enableBlinking;
			}
			set
			{
				// Turning blinking back on schedules the next blink after a fresh random wait.
				if (enableBlinking != value)
				{
					enableBlinking = value;
					if (enableBlinking && facialAsset != null)
	                {
						currentBlinkTime = -facialAsset.GetBlinkInterval();
					}
				}
			}
		}

		public float BlinkTime
		{
			get 
			{
				return currentBlinkTime;
			}
		}

		/// <summary>
		/// Setting the clock to 0 starts a blink on the next LateUpdate, skipping the wait.
		/// </summary>
		public void StartBlink()
		{
			enableBlinking = true;
			currentBlinkTime = 0.0f;
		}
		
		public bool CloseEyes
		{
			get
			{
				return closeEyes;	
			}
			
			set
			{
				if(closeEyes != value)
				{
					closeEyes = value;
					// Reopening the eyes restarts the wait, so a blink does not follow straight
					// away.
					if (!closeEyes && enableBlinking && facialAsset != null)
	                {
						currentBlinkTime = -facialAsset.GetBlinkInterval();
					}
				}
			}
		}
		
		public bool EnableFacialExpression
		{
			get
			{
				return enableFacialExpression;
			}
			set
			{
				if (enableFacialExpression != value)
				{
					enableFacialExpression = value;
					// Disabling marks the current expression as already reached, so re-enabling
					// does not resume a cross-fade.
					if (!enableFacialExpression)
	                {
						lastFacialExpressionType = this.facialExpressionType;
					}
				}
			}
		}
		
		public bool EnableLipsync
		{
			get
			{
				return enableLipsync;
			}
			set
			{
				if (enableLipsync != value)
				{
					enableLipsync = value;
					// Disabling also ends any talk in progress.
					if (!enableLipsync)
	                {
						StopLipsync();
					}
				}
			}
		}
    }
}
