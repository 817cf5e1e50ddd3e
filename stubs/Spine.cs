// Stand-in for the Spine runtime (Spine, Spine.Unity): SetAnimation prints.
using System;

namespace Spine
{
	public class AnimationState
	{
		public void SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Console.WriteLine("[Spine] track " + trackIndex + " " + animationName + (loop ? " loop" : ""));
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : UnityEngine.MonoBehaviour
	{
		public Spine.AnimationState state = new Spine.AnimationState();
	}
}
