/*
 * Tweens the position, scale, size, colour and rotation of a 2D sprite or UI object through chains
 * of timed steps. Animator2D keeps each channel in a small float array. Every Animation2DThread it
 * starts, and every Animation2D step built on that thread, holds references to those same arrays
 * and writes into them in place. Each frame Animator2D reads the object's state into the arrays,
 * lets every thread advance its one active step, writes the arrays back, and then runs queued
 * callbacks and any deactivate or destroy request. Steps in a thread run one after another, while
 * threads run side by side on the same arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ELBELIA
{
    /// <summary>
    /// For a positive rate every curve maps 0 to 0 and 1 to 1, and Line ignores rate.
    /// </summary>
    public enum Graph { Line, Pow, Sqrt, Circle};         // line: y = x, pow: y = x^rate, sqrt: y=sqrt(x, rate), circle: x^rate + y^rate = 1
    /// <summary>
    /// Only EaseIn, EaseOut and EaseInOut are handled by the easing code; any other value returns
    /// the time fraction unchanged, so it moves linearly.
    /// </summary>
    public enum Ease { EaseIn, EaseOut, EaseInOut, Bounce, Elastic, InOut_Cubic};
    /// <summary>
    /// What Animator2D does to its own GameObject at the end of the frame in which an Active step
    /// finishes.
    /// </summary>
    public enum SelfAction { None, Deactivate, Destroy }
    /// <summary>
    /// Target and Delta steps change channel values; Delay, Action and Active steps only let their
    /// time pass before their action or self action is raised.
    /// </summary>
    public enum AnimationType { Target, Delta, Delay, Action, Active }

    /// <summary>
    /// Put on the animated object; it chooses the RectTransform path or the plain transform path in
    /// Awake, depending on whether a RectTransform is present.
    /// </summary>
    public class Animator2D : MonoBehaviour
    {
        /// <summary>
        /// In seconds, since steps advance by Time.deltaTime.
        /// </summary>
        public const float DEFAULT_ANIMATION_TIME = 0.3f;

        /// <summary>
        /// Last colour applied; UpdateColor compares against it to skip writes when nothing
        /// changed.
        /// </summary>
        public Color mainColor = Color.white;
        /// <summary>
        /// When set, each colour change is also pushed to every descendant, recursively.
        /// </summary>
        public bool animateChildren = false;

        Image image = null;
        Text text = null;
        RectTransform rTransform = null;
        SpriteRenderer spriteRenderer = null;
        /// <summary>
        /// True when a RectTransform was found; it selects anchoredPosition and sizeDelta over
        /// localPosition and makes size meaningful.
        /// </summary>
        bool uiGameObject = false;

        /// <summary>
        /// Channel arrays shared by reference with every thread and step. position and scale hold
        /// x,y, size holds sizeDelta width,height (UI only), and color holds r,g,b,a.
        /// </summary>
        float[] position = new float[2];
        float[] scale = new float[2];
        float[] size = new float[2];
        float[] color = new float[4];
        /// <summary>
        /// A one-element array so rotation, in degrees about z, can be shared and written through
        /// the same float[] path as the other channels.
        /// </summary>
        float[] rotation = new float[1];

        /// <summary>
        /// Next thread id; the first thread gets 1, and the value only ever increases.
        /// </summary>
        int animationThreadID = 1;

        List<Animation2DThread> animationsThreads = new List<Animation2DThread>();

        /// <summary>
        /// Static easing helpers used only by ProgressFactorWithTime; In and Out give the same
        /// curves as the instance helpers in Animation2D.
        /// </summary>
        static float FactorEaseInOut(float factor, float rate, Graph graph)
        {
            // Example with Pow and rate 2: factor 0.25 gives EaseIn(0.5)*0.5 = 0.125, and factor
            // 0.75 gives (EaseOut(0.5)+1)*0.5 = 0.875. Both halves meet at 0.5.
            if (factor < 0.5f)
            {
                factor *= 2;
                return FactorEaseIn(factor, rate, graph) * 0.5f;
            }
            else
            {
                factor = factor * 2f - 1f;
                return (FactorEaseOut(factor, rate, graph) + 1) * 0.5f;
            }
        }

        /// <summary>
        /// Slow start. With rate 2 and factor 0.5: Pow gives 0.25, Sqrt gives 1 - sqrt(0.5) ≈
        /// 0.293, and Circle gives 1 - sqrt(0.75) ≈ 0.134.
        /// </summary>
        static float FactorEaseIn(float factor, float rate, Graph graph)
        {
            switch (graph)
            {
                case Graph.Pow:
                    return Mathf.Pow(factor, rate);
                case Graph.Sqrt:
                    return 1 - Mathf.Pow(1 - factor, 1 / rate);
                case Graph.Circle:
                    return 1 - Mathf.Pow(1 - Mathf.Pow(factor, rate), 1 / rate);
            }
            return factor;
        }

        /// <summary>
        /// Fast start, mirroring EaseIn. With rate 2 and factor 0.5: Pow gives 0.75, Sqrt gives
        /// sqrt(0.5) ≈ 0.707, and Circle gives sqrt(0.75) ≈ 0.866.
        /// </summary>
        static float FactorEaseOut(float factor, float rate, Graph graph)
        {
            switch (graph)
            {
                case Graph.Pow:
                    return 1 - Mathf.Pow(1 - factor, rate);
                case Graph.Sqrt:
                    return Mathf.Pow(factor, 1 / rate);
                case Graph.Circle:
                    return Mathf.Pow(1 - Mathf.Pow(1 - factor, rate), 1 / rate);
            }
            return factor;
        }

        /// <summary>
        /// Public access to the same eased fraction the steps use; the input is not clamped, so
        /// callers should pass 0..1.
        /// </summary>
        public static float ProgressFactorWithTime(float factor, Easing easing)
        {
            switch (easing.ease)
            {
                case Ease.EaseIn:
                    return FactorEaseIn(factor, easing.rate, easing.graph);
                case Ease.EaseOut:
                    return FactorEaseOut(factor, easing.rate, easing.graph);
                case Ease.EaseInOut:
                    return FactorEaseInOut(factor, easing.rate, easing.graph);
            }
            return factor;
        }

        public Animator2D Activate(bool activate = true)
        {
            gameObject.SetActive(activate);
            return this;
        }

        /// <summary>
        /// Non-UI objects get z forced to 0.
        /// </summary>
        public Animator2D SetPosition(Vector2 newPosition)
        {
            if (uiGameObject)
                rTransform.anchoredPosition = newPosition;
            else
                transform.localPosition = new Vector3(newPosition.x, newPosition.y, 0);
            return this;
        }

        /// <summary>
        /// Sets z as well, so the scale is uniform in all three axes.
        /// </summary>
        public Animator2D SetScale(float newScale)
        {
            transform.localScale = Vector3.one * newScale;
            return this;
        }

        public Animator2D SetScale(Vector3 newScale)
        {
            transform.localScale = newScale;
            return this;
        }

        public Animator2D SetRotation(float newRotation)
        {
            transform.localEulerAngles = Vector3.forward * newRotation;
            return this;
        }

        public Animator2D SetColor(Color newColor)
        {
            UpdateColor(newColor);
            return this;
        }

        /// <summary>
        /// Keeps the current RGB from mainColor and replaces only alpha.
        /// </summary>
        public Animator2D SetOpacity(float newOpacity)
        {
            UpdateColor(new Color(mainColor.r, mainColor.g, mainColor.b, newOpacity));
            return this;
        }

        /// <summary>
        /// True while any thread is still in the list, including a thread started in this frame
        /// that has no steps yet.
        /// </summary>
        public bool IsAnimating()
        {
            return animationsThreads.Count > 0;
        }

        /// <summary>
        /// Channel values stay wherever the last frame left them; nothing snaps to its targets.
        /// </summary>
        public Animator2D StopAllAnimations()
        {
            animationsThreads.Clear();
            return this;
        }

        /// <summary>
        /// Steps added to the returned thread start on the next Update. A thread left with no steps
        /// is dropped there without doing anything.
        /// </summary>
        public Animation2DThread StartAnimation(bool resetPrevious = false)
        {
            if (resetPrevious)
                animationsThreads.Clear();
            // Passes the arrays themselves, so all threads read and write the same values.
            Animation2DThread newAnimation = new Animation2DThread(animationThreadID++, position, scale, size, color, rotation);
            animationsThreads.Add(newAnimation);
            return newAnimation;
        }

        public void StopAnimationThread(int animationThreadId)
        {

        }

        /// <summary>
        /// If an object has both an Image and a Text, the Text colour wins because it is read
        /// second.
        /// </summary>
        void Awake()
        {
            rTransform = gameObject.GetComponent<RectTransform>();
            uiGameObject = rTransform != null;

            if (uiGameObject)
            {
                image = gameObject.GetComponent<Image>();
                if (image)
                    mainColor = image.color;
                text = gameObject.GetComponent<Text>();
                if (text)
                    mainColor = text.color;
            }
            else
            {
                spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
                if (spriteRenderer)
                    mainColor = spriteRenderer.color;
            }
            // Seeds the channel arrays, so the first step animates from the object's real starting
            // state.
            ReadObjectData();
        }

        /// <summary>
        /// Runs at the start of every animating frame, so changes made from outside, such as
        /// SetPosition, become the starting point for the steps.
        /// </summary>
        void ReadObjectData()
        {
            if (uiGameObject)
            {
                position[0] = rTransform.anchoredPosition.x;
                position[1] = rTransform.anchoredPosition.y;
                size[0] = rTransform.sizeDelta.x;
                size[1] = rTransform.sizeDelta.y;

                if (image != null)
                    mainColor = image.color;
                if (text != null)
                    mainColor = text.color;
            }
            else
            {
                position[0] = transform.localPosition.x;
                position[1] = transform.localPosition.y;

                if (spriteRenderer != null)
                    mainColor = spriteRenderer.color;
            }
            // Only x and y are read; WriteObjectData later derives z from x.
            scale[0] = transform.localScale.x;
            scale[1] = transform.localScale.y;

            color[0] = mainColor.r;
            color[1] = mainColor.g;
            color[2] = mainColor.b;
            color[3] = mainColor.a;

            // The angle reads back in 0..360; taking only the turn since the last frame keeps -90
            // at -90, not 270, so a step to a negative angle does not spin round.
            rotation[0] += Mathf.DeltaAngle(rotation[0], transform.localEulerAngles.z);
        }

        /// <summary>
        /// Copies the channel arrays back onto the object after all threads have stepped.
        /// </summary>
        void WriteObjectData()
        {
            transform.localEulerAngles = Vector3.forward * rotation[0];
            // z takes the x value, so a non-uniform scale in x and y does not carry its own z.
            transform.localScale = new Vector3(scale[0], scale[1], scale[0]);
            // Goes through UpdateColor, so renderers and children are touched only when the colour
            // actually changed.
            UpdateColor(new Color(color[0], color[1], color[2], color[3]));

            if (uiGameObject)
            {
                rTransform.anchoredPosition = new Vector2(position[0], position[1]);
                rTransform.sizeDelta = new Vector2(size[0], size[1]);
            }
            else
            {
                transform.localPosition = new Vector3(position[0], position[1], 0);
            }
        }

        /// <summary>
        /// Applies a colour to this object's Image, Text or SpriteRenderer, and to descendants when
        /// animateChildren is set, then mirrors it into the colour array.
        /// </summary>
        void UpdateColor(Color newColor)
        {
            // An equal colour returns before the children and the colour array are updated.
            if (mainColor == newColor)
                return;
            mainColor = newColor;

            if (uiGameObject)
            {
                if (image != null)
                    image.color = mainColor;
                if (text != null)
                    text.color = mainColor;
            }
            else
            {
                if (spriteRenderer != null)
                    spriteRenderer.color = mainColor;
            }

            if (animateChildren)
                foreach (Transform child in transform)
                    WriteObjectColor(child.gameObject);

            // Keeps the colour array in step with colours set directly through SetColor or
            // SetOpacity.
            color[0] = mainColor.r;
            color[1] = mainColor.g;
            color[2] = mainColor.b;
            color[3] = mainColor.a;
        }

        /// <summary>
        /// Chooses which components to recolour by the root's uiGameObject flag, not by what each
        /// child holds.
        /// </summary>
        void WriteObjectColor(GameObject obj)
        {

            if (uiGameObject)
            {
                Image newImage = obj.GetComponent<Image>();
                if (newImage != null)
                    newImage.color = mainColor;
                Text newText = obj.GetComponent<Text>();
                if (newText != null)
                    newText.color = mainColor;
            }
            else
            {
                SpriteRenderer newSpriteRenderer = obj.GetComponent<SpriteRenderer>();
                if (newSpriteRenderer != null)
                    newSpriteRenderer.color = mainColor;
            }

            // Call recursively for child objects
            foreach (Transform child in obj.transform)
                WriteObjectColor(child.gameObject);
        }

        /// <summary>
        /// Per-frame driver: read state, step every thread, write state, run callbacks, then apply
        /// a self action.
        /// </summary>
        void Update()
        {
            if (animationsThreads.Count == 0)
                return;
            // Reads state only when some thread exists, so an idle animator never touches the
            // object.
            ReadObjectData();

            List<System.Action> actions = new List<System.Action>();
            SelfAction selfAction = SelfAction.None;
            float dt = Time.deltaTime;
            // Walks backwards so RemoveAt does not shift threads that are still to be visited.
            for (int i = animationsThreads.Count - 1; i >= 0; i--)
            {
                animationsThreads[i].UpdateAnimations(dt);
                actions.AddRange(animationsThreads[i].actions);
                animationsThreads[i].actions.Clear();
                // Later iterations overwrite earlier ones, so when several threads raise a self
                // action in one frame, the lowest-index thread's request is used.
                if (animationsThreads[i].selfAction != SelfAction.None)
                    selfAction = animationsThreads[i].selfAction;
                animationsThreads[i].selfAction = SelfAction.None;
                // A thread with no active step has finished its last cycle, or never had steps,
                // and is dropped.
                if (animationsThreads[i].activeAnimation == null)
                    animationsThreads.RemoveAt(i);

            }
            // Values are written before callbacks run, so a callback sees this frame's result; the
            // actions list is local, so callbacks that start new threads do not disturb this loop.
            WriteObjectData();
            for (int i = 0; i < actions.Count; i++)
                actions[i]();

            // Applied last, after the writes and callbacks.
            switch (selfAction)
            {
                case SelfAction.Deactivate: gameObject.SetActive(false); break;
                case SelfAction.Destroy: Destroy(gameObject); break;
            }
        }
    }

}

//////////////////////////////////////////////////////////////////// Animation Thread ////////////////////////////////////////////////////////////
namespace ELBELIA
{
    /// <summary>
    /// An ordered list of steps played one at a time on the animator's shared channel arrays, with
    /// optional repetition.
    /// </summary>
    public class Animation2DThread
    {
        public int id;
        public int cycles = 1;            // number of cycles of the loops (0: active, 1: do one cycle then dieactivate)
        public bool locked = false;

        public float deltaTime = 0;       // used to sync time-diffs between several animations

        public List<Animation2D> animations;   // list of animations
        public List<System.Action> actions;    // actions to be executed in next frame
        public SelfAction selfAction;

        /// <summary>
        /// References to the animator's arrays; each step built here receives one of them as its
        /// currentValues.
        /// </summary>
        float[] t_position;
        float[] t_scale;
        float[] t_size;
        float[] t_color;
        float[] t_rotation;

        /// <summary>
        /// -1 means there is nothing to run: either no step has been added yet or the last cycle is
        /// done.
        /// </summary>
        int activeAnimationIndex = -1;
        /// <summary>
        /// Null whenever the index is outside the list, which Animator2D treats as the end of the
        /// thread.
        /// </summary>
        public Animation2D activeAnimation
        {
            get
            {
                if (animations != null && activeAnimationIndex >= 0 && activeAnimationIndex < animations.Count)
                    return animations[activeAnimationIndex];
                return null;
            }
        }

        /// <summary>
        /// Stores the array references as given, not copies.
        /// </summary>
        public Animation2DThread(int id, float[] position, float[] scale, float[] size, float[] color, float[] rotation)
        {
            this.id = id;
            cycles = 1;
            deltaTime = 0;
            animations = new List<Animation2D>();
            actions = new List<System.Action>();
            selfAction = SelfAction.None;
            activeAnimationIndex = -1;

            t_position = position;
            t_scale = scale;
            t_size = size;
            t_color = color;
            t_rotation = rotation;
        }

        /// <summary>
        /// Sets cycles to -1; each pass decrements it further below zero, so it never reaches 0 and
        /// the list repeats until the thread is stopped.
        /// </summary>
        public Animation2DThread CycleAnimation()
        {
            cycles = -1;
            return this;
        }

        /// <summary>
        /// n passes in total for n ≥ 1. A value of 0 or less is first decremented to -1, so it
        /// never reaches 0 and the list repeats without end.
        /// </summary>
        public Animation2DThread RepeatTimes(int value)
        {
            cycles = value;
            return this;
        }

        /// <summary>
        /// Adds a step that only waits delay seconds.
        /// </summary>
        public Animation2DThread Delay(float delay)
        {
            Animation2D newAnimation = new Animation2D(AnimationType.Delay, null, delay, Easing.linear);
            AddAnimation(newAnimation);
            return this;
        }

        /// <summary>
        /// The action is queued when the step finishes after delay seconds and runs after that
        /// frame's values are written.
        /// </summary>
        public Animation2DThread PerformAction(System.Action action, float delay = 0)
        {
            Animation2D newAnimation = new Animation2D(AnimationType.Action, null, delay, Easing.linear, action);
            AddAnimation(newAnimation);
            return this;
        }

        /// <summary>
        /// After the delay, Animator2D deactivates the GameObject at the end of that frame.
        /// </summary>
        public Animation2DThread Deactivate(float delay = 0)
        {
            Animation2D newAnimation = new Animation2D(AnimationType.Active, null, delay, Easing.linear, null, SelfAction.Deactivate);
            AddAnimation(newAnimation);
            return this;
        }

        public Animation2DThread Destroy(float delay = 0)
        {
            Animation2D newAnimation = new Animation2D(AnimationType.Active, null, delay, Easing.linear, null, SelfAction.Destroy);
            AddAnimation(newAnimation);
            return this;
        }

        /// <summary>
        /// Each call builds a new target array, so later changes to the argument have no effect on
        /// the step.
        /// </summary>
        public Animation2DThread MoveTo(Vector2 targetPosition, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            float[] targetPos = new float[] { targetPosition.x, targetPosition.y };
            Animation2D newAnimation = Animation2D.AnimationTo(t_position, targetPos, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }


        /// <summary>
        /// Adds the delta over the run on top of whatever else moves the position at the same time.
        /// </summary>
        public Animation2DThread MoveBy(Vector2 deltaPosition, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            float[] deltaPos = new float[] { deltaPosition.x, deltaPosition.y };
            Animation2D newAnimation = Animation2D.AnimationBy(t_position, deltaPos, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }

        /// <summary>
        /// Uses the same target for x and y.
        /// </summary>
        public Animation2DThread ScaleTo(float targetScale, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            float[] targetScl = new float[] { targetScale, targetScale };
            Animation2D newAnimation = Animation2D.AnimationTo(t_scale, targetScl, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }

        public Animation2DThread ScaleTo(Vector2 targetScale, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            float[] targetScl = new float[] { targetScale.x, targetScale.y };
            Animation2D newAnimation = Animation2D.AnimationTo(t_scale, targetScl, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }

        public Animation2DThread ScaleBy(float deltaScale, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            float[] deltaScl = new float[] { deltaScale, deltaScale };
            Animation2D newAnimation = Animation2D.AnimationBy(t_scale, deltaScl, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }

        public Animation2DThread ScaleBy(Vector2 deltaScale, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            float[] deltaScl = new float[] { deltaScale.x, deltaScale.y };
            Animation2D newAnimation = Animation2D.AnimationBy(t_scale, deltaScl, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }

        /// <summary>
        /// Size is written back only for UI objects; on a sprite the step changes the array with no
        /// visible effect.
        /// </summary>
        public Animation2DThread ResizeTo(Vector2 targetSize, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            float[] targetSz = new float[] { targetSize.x, targetSize.y };
            Animation2D newAnimation = Animation2D.AnimationTo(t_size, targetSz, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }

        public Animation2DThread ResizeBy(Vector2 deltaSize, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            float[] deltaSz = new float[] { deltaSize.x, deltaSize.y };
            Animation2D newAnimation = Animation2D.AnimationBy(t_size, deltaSz, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }

        public Animation2DThread FadeTo(float alpha, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            // NaN targets leave RGB as it is when the step runs, so an earlier colour step holds.
            float[] targetAlpha = new float[] { float.NaN, float.NaN, float.NaN, alpha };
            Animation2D newAnimation = Animation2D.AnimationTo(t_color, targetAlpha, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }

        /// <summary>
        /// Targets all four channels, including alpha.
        /// </summary>
        public Animation2DThread FadeTo(Color targetColor, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            float[] targetCol = new float[] { targetColor.r, targetColor.g, targetColor.b, targetColor.a };
            Animation2D newAnimation = Animation2D.AnimationTo(t_color, targetCol, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }

        /// <summary>
        /// Degrees, not wrapped. Because ReadObjectData keeps rotation continuous, RotateTo(360)
        /// from 0 turns a full circle.
        /// </summary>
        public Animation2DThread RotateTo(float targetRotation, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            float[] targetRot = new float[] { targetRotation };
            Animation2D newAnimation = Animation2D.AnimationTo(t_rotation, targetRot, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }

        /// <summary>
        /// The full delta is added each time the step runs, so in a repeating thread RotateBy(90)
        /// keeps turning a quarter per pass.
        /// </summary>
        public Animation2DThread RotateBy(float deltaRotation, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = new Easing())
        {
            float[] deltaRot = new float[] { deltaRotation };
            Animation2D newAnimation = Animation2D.AnimationBy(t_rotation, deltaRot, animationTime, easing);
            AddAnimation(newAnimation);
            return this;
        }

        /// <summary>
        /// The first step added becomes active at once.
        /// </summary>
        public void AddAnimation(Animation2D animation)
        {
            animations.Add(animation);
            if (activeAnimationIndex < 0)
                activeAnimationIndex = 0;
        }

        /// <summary>
        /// Advances only the active step. Time left over after it finishes is kept in deltaTime and
        /// added to the next step on the following frame, so no time is lost across steps.
        /// </summary>
        public void UpdateAnimations(float dt)
        {
            Animation2D curAnimation = activeAnimation;
            if (curAnimation != null)
            {
                // deltaTime holds 0 while a step is running and the overshoot right after one
                // finishes.
                deltaTime += dt;
                deltaTime = curAnimation.Update(deltaTime);

                if (curAnimation.finished)
                {
                    if (curAnimation.action != null)
                        actions.Add(curAnimation.action);
                    // Set on every finished step, including None; Animator2D reads and clears it
                    // in the same frame.
                    selfAction = curAnimation.selfAction;
                    activeAnimationIndex++;
                    // Reached after the last step of a pass.
                    if (activeAnimationIndex >= animations.Count)   // last animation in thread
                    {
                        cycles--;
                        // With RepeatTimes(2), the first pass leaves 1 and restarts; the second
                        // leaves 0 and ends the thread.
                        if (cycles == 0)
                            activeAnimationIndex = -1;
                        else
                        {
                            activeAnimationIndex = 0;
                            // Only time is reset. Target steps recompute from the current values,
                            // and Delta steps add their delta again.
                            for (int i = 0; i < animations.Count; i++)
                                animations[i].Reset();
                        }
                    }
                }
            }
        }
    }
}

/////////////////////////////////////////////////////////////////// Single Animation /////////////////////////////////////////////////////////
namespace ELBELIA
{
    /// <summary>
    /// One timed step. For value steps it moves currentValues, the shared array, toward
    /// targetValues or by deltaValues along the eased fraction of time/timeout.
    /// </summary>
    public class Animation2D
    {
        public AnimationType type;       // type of animation
        public Easing easing;            // easing -- graph type will tell the shape of the curve (flat, pow, sqrt, circle), ease-type will tell the type of easing (easein, easeout, easeinout)
        public float time = 0;           // time for which the animation is running
        public float timeout = 0;        // timeout time of animation instance
        public System.Action action;
        public SelfAction selfAction;
        public float[] targetValues;
        public float[] deltaValues;
        public float[] currentValues;

        /// <summary>
        /// currentValues is null for Delay, Action and Active steps, which Update never reads.
        /// </summary>
        public Animation2D(AnimationType type, float[] currentValues, float timeout, Easing easing, System.Action action = null, SelfAction selfAction = SelfAction.None)
        {
            this.type = type;
            this.easing = easing;
            time = 0;
            this.timeout = timeout;
            this.action = action;
            this.selfAction = selfAction;
            this.currentValues = currentValues;
        }

        /// <summary>
        /// Immediately true when timeout is 0, so such a step completes in its first Update.
        /// </summary>
        public bool finished { get { return time >= timeout; } }

        /// <summary>
        /// targetValues must be as long as currentValues; NaN entries are left untouched.
        /// </summary>
        public static Animation2D AnimationTo(float[] currentValues, float[] targetValues, float timeout, Easing easing)
        {
            return new Animation2D(AnimationType.Target, currentValues, timeout, easing) { targetValues = targetValues };
        }

        /// <summary>
        /// deltaValues must be as long as currentValues.
        /// </summary>
        public static Animation2D AnimationBy(float[] currentValues, float[] deltaValues, float timeout, Easing easing)
        {
            return new Animation2D(AnimationType.Delta, currentValues, timeout, easing) { deltaValues = deltaValues };
        }
        public void Reset()
        {
            time = 0;
        }

        /// <summary>
        /// Returns the time beyond timeout, or 0 while the step is still running.
        /// </summary>
        public float Update(float dt)
        {
            float prevTime = time;
            float overTime = 0;
            time += dt;
            // Clamping time makes the last factor exactly time/timeout = 1, so the target is
            // reached exactly.
            if (time > timeout)
            {
                overTime = time - timeout;
                time = timeout;
            }
            switch (type)
            {
                case AnimationType.Target:
                    // A zero timeout jumps straight from factor 0 to 1.
                    float prevFactor = timeout > 0 ? CalculateFactor(prevTime) : 0; // if timeout == 0 -- animate to target immediately 
                    float factor = timeout > 0 ? CalculateFactor(time) : 1;
                    // Snaps to the target at the end. When prevFactor is 1, this branch also
                    // avoids dividing by 1 - prevFactor = 0.
                    if (factor == 1 || prevFactor == 1)
                    {
                        for (int i = 0; i < currentValues.Length; i++)
                            if (!float.IsNaN(targetValues[i]))
                                currentValues[i] = targetValues[i];
                    }
                    else
                    {
                        for (int i = 0; i < currentValues.Length; i++)
                        {
                            if (float.IsNaN(targetValues[i]))
                                continue;
                            // Rescales what remains so that the rest of the curve covers it.
                            // Example: from 0 to 10, factors 0→0.25 add 2.5; then from 2.5 with
                            // factors 0.25→0.5, animDelta = 7.5/0.75 = 10 and 2.5 more is added.
                            // If another thread had moved the value to 6, animDelta = 4/0.75 ≈
                            // 5.33 and the step still lands on 10.
                            float animDelta = (targetValues[i] - currentValues[i]) / (1 - prevFactor);
                            float animationChange = animDelta * factor - animDelta * prevFactor;
                            currentValues[i] += animationChange;
                        }
                    }
                    break;
                // Each frame adds delta times the factor gained, so over the whole run the
                // additions sum to exactly delta (for 0→1), independent of other steps on the same
                // array.
                case AnimationType.Delta:
                    float prevFactor2 = timeout > 0 ? CalculateFactor(prevTime) : 0;    // will animate with full deltaValues
                    float factor2 = timeout > 0 ? CalculateFactor(time) : 1;
                    for (int i = 0; i < currentValues.Length; i++)
                    {
                        float animationChange = deltaValues[i] * factor2 - deltaValues[i] * prevFactor2;
                        currentValues[i] += animationChange;
                    }
                    break;
            }
            return overTime;
        }

        /// <summary>
        /// Callers only use this when timeout &gt; 0.
        /// </summary>
        float CalculateFactor(float time)
        {
            float factor = time / timeout;

            // Reaching the end returns the raw fraction unchanged, skipping easing.
            if (factor >= 1)
                return factor;

            switch (easing.ease)
            {
                case Ease.EaseIn:
                    factor = FactorEaseIn(factor, easing.rate, easing.graph);
                    break;
                case Ease.EaseOut:
                    factor = FactorEaseOut(factor, easing.rate, easing.graph);
                    break;
                case Ease.EaseInOut:
                    factor = FactorEaseInOut(factor, easing.rate, easing.graph);
                    break;
            }
            return factor;
        }

        /// <summary>
        /// Instance version pairs EaseIn for the first half with EaseOut for the second, as the
        /// static helper does.
        /// </summary>
        float FactorEaseInOut(float factor, float rate, Graph graph)
        {
            if (factor < 0.5f)
            {
                factor *= 2;
                return FactorEaseIn(factor, rate, graph) * 0.5f;
            }
            else
            {
                factor = factor * 2f - 1f;
                return (FactorEaseOut(factor, rate, graph) + 1) * 0.5f;
            }
        }

        /// <summary>
        /// Same curves as the static helpers in Animator2D; the worked values there apply here too.
        /// </summary>
        float FactorEaseIn(float factor, float rate, Graph graph)
        {
            switch (graph)
            {
                case Graph.Pow:
                    return Mathf.Pow(factor, rate);
                case Graph.Sqrt:
                    return 1 - Mathf.Pow(1 - factor, 1 / rate);
                case Graph.Circle:
                    return 1 - Mathf.Pow(1 - Mathf.Pow(factor, rate), 1 / rate);
            }
            return factor;
        }

        float FactorEaseOut(float factor, float rate, Graph graph)
        {
            switch (graph)
            {
                case Graph.Pow:
                    return 1 - Mathf.Pow(1 - factor, rate);
                case Graph.Sqrt:
                    return Mathf.Pow(factor, 1 / rate);
                case Graph.Circle:
                    return Mathf.Pow(1 - Mathf.Pow(1 - factor, rate), 1 / rate);
            }

            return factor;
        }
    }
}
