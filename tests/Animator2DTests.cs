using ELBELIA;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Snowball.Tests
{
	public class Animator2DTests : GameTest
	{
		RectTransform rect;

		Animator2D Animated(bool image = false)
		{
			GameObject go = new GameObject("animated");
			rect = go.AddComponent<RectTransform>();
			if (image)
				go.AddComponent<Image>().color = Color.white;
			return go.AddComponent<Animator2D>();
		}

		[Fact]
		public void AChainRunsItsStepsOneAfterAnother()
		{
			Animator2D animator = Animated();
			animator.StartAnimation().MoveTo(new Vector2(100f, 0f), 0.5f).ScaleTo(2f, 0.5f);
			// A quarter second into the half-second MoveTo, x is 50; the ScaleTo has not begun, so
			// the scale stays 1.
			Engine.Step(0.25f);
			Assert.Equal(50f, rect.anchoredPosition.x, 3);
			Assert.Equal(1f, rect.localScale.x, 3);
			Engine.Step(0.25f);
			Assert.Equal(100f, rect.anchoredPosition.x, 3);
			// The ScaleTo starts only when the move ends at 0.5 s, so at 0.75 s it is halfway from
			// 1 to 2, which is 1.5.
			Engine.Step(0.25f);
			Assert.Equal(1.5f, rect.localScale.x, 3);
			Engine.Step(0.25f);
			Assert.Equal(2f, rect.localScale.x, 3);
			Assert.Equal(100f, rect.anchoredPosition.x, 3);
			Assert.False(animator.IsAnimating());
		}

		[Fact]
		public void DelayHoldsTheActionUntilItsTime()
		{
			int calls = 0;
			Animated().StartAnimation().Delay(0.5f).PerformAction(() => calls++, 0.25f);
			Engine.Step(0.25f);
			Engine.Step(0.25f);
			// At 0.625 s the 0.5 s delay is over but the action's own 0.25 s is not, so it has not
			// run yet; it runs once at 0.75 s and never again.
			Engine.Step(0.125f);
			Assert.Equal(0, calls);
			Engine.Step(0.125f);
			Assert.Equal(1, calls);
			Engine.Step(0.25f);
			Assert.Equal(1, calls);
		}

		[Fact]
		public void RepeatTimesRunsTheChainThatOftenAndCycleForever()
		{
			Animator2D animator = Animated();
			animator.StartAnimation().MoveBy(new Vector2(10f, 0f), 0.25f).RepeatTimes(3);
			// Six 0.25 s steps would fit six runs, but only three happen: 3 × 10 = 30, and the
			// animator then reports idle.
			for (int i = 0; i < 6; i++)
				Engine.Step(0.25f);
			Assert.Equal(30f, rect.anchoredPosition.x, 3);
			Assert.False(animator.IsAnimating());
			animator.StartAnimation().MoveBy(new Vector2(0f, 10f), 0.25f).CycleAnimation();
			for (int i = 0; i < 10; i++)
				Engine.Step(0.25f);
			Assert.Equal(100f, rect.anchoredPosition.y, 3);
			Assert.True(animator.IsAnimating());
		}

		[Fact]
		public void MoveByStepsOfTwoThreadsAddUp()
		{
			Animator2D animator = Animated();
			animator.StartAnimation().MoveBy(new Vector2(10f, 0f), 0.5f);
			animator.StartAnimation().MoveBy(new Vector2(30f, 0f), 0.5f);
			Engine.Step(0.25f);
			// Each MoveBy adds its share of its offset: half of 10 plus half of 30 is 20. After
			// the position is set to 100 by hand, the other halves add 20 more, giving 120, so
			// MoveBy works from wherever the rect is now.
			Assert.Equal(20f, rect.anchoredPosition.x, 3);
			rect.anchoredPosition = new Vector2(100f, 0f);
			Engine.Step(0.25f);
			Assert.Equal(120f, rect.anchoredPosition.x, 3);
		}

		[Fact]
		public void DeactivateHidesTheObjectAtTheEndOfTheChain()
		{
			Animator2D animator = Animated();
			animator.StartAnimation().MoveTo(new Vector2(100f, 0f), 0.25f).Deactivate();
			Engine.Step(0.25f);
			Assert.True(animator.gameObject.activeSelf);
			// The move ends on the first step; the deactivation lands only on the step after it.
			Engine.Step(0.25f);
			Assert.False(animator.gameObject.activeSelf);
			Assert.Equal(100f, rect.anchoredPosition.x, 3);
		}

		[Fact]
		public void StopAllAnimationsLeavesTheObjectWhereItIs()
		{
			Animator2D animator = Animated();
			animator.StartAnimation().MoveTo(new Vector2(100f, 0f), 0.5f).Deactivate();
			Engine.Step(0.25f);
			animator.StopAllAnimations();
			Engine.Step(0.25f);
			Engine.Step(0.25f);
			Assert.Equal(50f, rect.anchoredPosition.x, 3);
			Assert.True(animator.gameObject.activeSelf);
			Assert.False(animator.IsAnimating());
		}

		[Fact]
		public void RotateToANegativeAngleTurnsTheShortWay()
		{
			Animated().StartAnimation().RotateTo(-90f, 0.5f);
			Engine.Step(0.125f);
			Engine.Step(0.125f);
			// Halfway to -90 is -45, which localEulerAngles reads back as 315.
			Assert.Equal(315f, rect.localEulerAngles.z, 3);
			Engine.Step(0.25f);
			Assert.Equal(270f, rect.localEulerAngles.z, 3);
		}

		[Fact]
		public void FadeToChangesTheImageColour()
		{
			Animator2D animator = Animated(true);
			Image image = animator.GetComponent<Image>();
			animator.StartAnimation().FadeTo(0f, 0.5f).FadeTo(new Color(1f, 0f, 0f, 1f), 0.5f);
			Engine.Step(0.25f);
			// FadeTo with a float changes only alpha, so green stays 1; the colour FadeTo after it
			// moves green from 1 to 0, reaching 0.5 at its midpoint.
			Assert.Equal(0.5f, image.color.a, 3);
			Assert.Equal(1f, image.color.g, 3);
			Engine.Step(0.25f);
			Assert.Equal(0f, image.color.a, 3);
			Engine.Step(0.25f);
			Assert.Equal(0.5f, image.color.g, 3);
			Engine.Step(0.25f);
			Assert.Equal(new Color(1f, 0f, 0f, 1f), image.color);
		}

		float MovedAt(float time, Easing easing)
		{
			Animator2D animator = Animated();
			animator.StartAnimation().MoveTo(new Vector2(100f, 0f), 1f, easing);
			Engine.Step(time);
			return rect.anchoredPosition.x;
		}

		[Fact]
		public void EasingShapesTheWayToTheTarget()
		{
			// One step on a one-second move to x 100 gives the eased fraction times 100: easeIn at
			// 0.5 is 25 (0.5²), easeInOut at 0.25 is 12.5 (2 × 0.25²), and cubic in-out at 0.25 is
			// 6.25 (4 × 0.25³).
			Assert.Equal(50f, MovedAt(0.5f, Easing.linear), 3);
			Assert.Equal(25f, MovedAt(0.5f, Easing.easeIn), 3);
			Assert.Equal(75f, MovedAt(0.5f, Easing.easeOut), 3);
			Assert.Equal(12.5f, MovedAt(0.25f, Easing.easeInOut), 3);
			Assert.Equal(50f, MovedAt(0.5f, Easing.easeInOut), 3);
			Assert.Equal(87.5f, MovedAt(0.75f, Easing.easeInOut), 3);
			Assert.Equal(6.25f, MovedAt(0.25f, new Easing(Ease.InOut_Cubic)), 3);
			Assert.Equal(93.75f, MovedAt(0.75f, new Easing(Ease.InOut_Cubic)), 3);
		}

		[Fact]
		public void ProgressFactorFollowsTheEasing()
		{
			// ProgressFactorWithTime maps a 0-1 time straight to the eased factor, the same
			// numbers as above divided by 100.
			Assert.Equal(0.3f, Animator2D.ProgressFactorWithTime(0.3f, Easing.linear), 4);
			Assert.Equal(0.125f, Animator2D.ProgressFactorWithTime(0.25f, Easing.easeInOut), 4);
			Assert.Equal(0.5f, Animator2D.ProgressFactorWithTime(0.5f, Easing.easeInOut), 4);
			Assert.Equal(0.875f, Animator2D.ProgressFactorWithTime(0.75f, Easing.easeInOut), 4);
			Assert.Equal(0.0625f, Animator2D.ProgressFactorWithTime(0.25f, new Easing(Ease.InOut_Cubic)), 4);
			Assert.Equal(0.9375f, Animator2D.ProgressFactorWithTime(0.75f, new Easing(Ease.InOut_Cubic)), 4);
		}
	}
}
