namespace ELBELIA
{
    /// <summary>
    /// The default value (EaseIn, Line, rate 0) is linear: on a Line graph ease and rate make no
    /// difference.
    /// </summary>
    public struct Easing
    {
        public Ease ease;
        public float rate;
        public Graph graph;

        public static readonly Easing linear = default(Easing);
        public static readonly Easing easeIn = new Easing(Ease.EaseIn);
        public static readonly Easing easeOut = new Easing(Ease.EaseOut);
        public static readonly Easing easeInOut = new Easing(Ease.EaseInOut);

        /// <summary>
        /// A Pow curve of rate 2; InOut_Cubic gives EaseInOut of rate 3.
        /// </summary>
        public Easing(Ease ease)
        {
            bool cubic = ease == Ease.InOut_Cubic;
            this.ease = cubic ? Ease.EaseInOut : ease;
            rate = cubic ? 3f : 2f;
            graph = Graph.Pow;
        }
    }
}
