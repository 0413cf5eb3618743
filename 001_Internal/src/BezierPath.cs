/*
 * Moves a target Transform along a smooth path through a chain of point Transforms. The path runs
 * straight at both ends and follows quadratic Bezier curves between the midpoints of neighbouring
 * points. play copies an Options set into m_options, re-reads the start and end from it, and
 * starts a coroutine that advances a normalized time by frame time over Duration, placing and
 * orienting the target each frame. m_cached_points holds the unjittered positions and jitter is
 * recomputed from them into m_transforms, so repeated plays do not drift. When a run finishes or
 * is skipped, the finished handlers fire, the options are cleared and the object deactivates.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Bezier Curves
/// http://answers.unity3d.com/questions/361389/i-wish-to-create-a-path-that-moves-one-object-betw.html
/// </summary>
[ExecuteInEditMode]
public class BezierPath : ValidationBehavior
{
    public static readonly BezierPath[] EMPTY_ARRAY = new BezierPath[0];

    //----------------------------------------------
    // Public Methods
    //----------------------------------------------
    public void set_points(Vector3[] points)
    {
        if (points.Length != m_num_points)
        {
            return;
        }

        for(int i = 0; i < m_num_points; i++)
        {
            m_transforms[i].position = m_cached_points[i] = points[i];
        }
    }

    public void reset_to_beginning(Options bezier_params)
    {
        // The caller's Options are copied, not kept, so later edits to that object do not affect
        // this run.
        m_options.copy(bezier_params);

        // When not already playing, refresh_start and refresh_end skip jitter here and place the
        // exact end points; play_coroutine runs refresh_start again once Playing is set.
        refresh_start();
        refresh_end();

        evaluate(0f); //jump to the beginning of the path at time 0 with no lerping
    }

    public void play(Options bezier_params)
    {        
        // Activated first because every run ends with the object deactivated, in both
        // play_coroutine and skip.
        gameObject.SetActive(true);
        reset_to_beginning(bezier_params);

        TimeHelper.start_coroutine<BezierPath>(
            this, play_coroutine(), ref m_coroutine_play
        );
    }

    public void skip()
    {
        // Without a T_End, 1.75 is used, and any value of 1 or more lands on the final point. For
        // example, with 3 points, 1.75 gives raw 5.25, the segment index clamps to 2, and the Lerp
        // factor 3.25 is clamped to 1.
        float t_end = m_options.T_End != null ? m_options.T_End.Value : 1.75f;
        evaluate(t_end); //jump to the end of the path

        Playing = false;
        gameObject.SetActive(false);

        // Handlers fire before reset, so they run once for this run and are then dropped together
        // with Start, End and the other options.
        this.m_options.execute_on_finished_event();

        this.m_options.reset();
    }

    public void clear_event(Action action)
    {
        // Removes one handler from both the play and the finished events of the current options.
        if (this.m_options != null)
        {
            this.m_options.clear_event(action);
        }
    }

    public void clear_events()
    {
        if (this.m_options != null)
        {
            this.m_options.clear_events();
        }
    }

    /// <summary>
    /// Samples the path without moving or rotating the target.
    /// </summary>
    public Vector3 get_position(float t)
    {
        Vector3 position = Vector3.zero;
        Vector3 direction = Vector3.zero;
        evaluate(t, out position, out direction);
        return position;
    }

    //----------------------------------------------
    // Private Methods
    //----------------------------------------------
    private void evaluate(float raw_t)
    {
        // With no target assigned, the path is not sampled at all, so the refresh_end calls inside
        // the sampler are skipped too.
        if (m_target == null)
        {
            return;
        }

        Vector3 position = Vector3.zero;
        Vector3 direction = Vector3.zero;
        evaluate(raw_t, out position, out direction);
        m_target.position = position;

        // Either the serialized flag or the per-play option turns on full rotation along the path
        // tangent. Otherwise FaceNextPoint only mirrors the X scale: scale x 2 with a leftward
        // tangent becomes -2, and turns back to 2 when moving right.
        if ((m_look_at_path || m_options.LookAtPath))
        {
            m_target.rotation = Quaternion.LookRotation(direction);
        }
        else if (m_options.FaceNextPoint)
        {
            Vector3 scale = m_target.localScale;
            m_target.localScale = new Vector3(
                Mathf.Abs(scale.x) * (direction.x < 0f ? -1f : 1f),
                scale.y,
                scale.z
            );
        }
    }

    /// <summary>
    /// Maps raw_t in [0,1] onto m_num_points segments. The first runs straight from point 0 to the
    /// midpoint of points 0 and 1, and the last runs straight from the midpoint of the last two
    /// points to the final point. Each segment between is a curve from midpoint to midpoint bent
    /// toward point i, so consecutive segments meet at the shared midpoints. With 3 points, raw_t
    /// 0.5 gives 1.5, i = 1, t = 0.5: halfway along the curve around point 1.
    /// </summary>
    private void evaluate(float raw_t, out Vector3 position, out Vector3 direction)
    {
        raw_t = raw_t * m_num_points;
        int i = Mathf.Clamp(Mathf.FloorToInt(raw_t), 0, m_num_points - 1);
        float t = raw_t - i;

        Vector3 start = Vector3.zero;
        Vector3 end = Vector3.zero;
        Vector3 control = Vector3.zero;

        if (i == 0)
        {
            start = m_transforms[0].position;
            end = (m_transforms[1].position + m_transforms[0].position) * 0.5f;

            position = Vector3.Lerp(start, end, t);
            direction = end - start;
            return;
        }
        else if (i == m_num_points - 1)
        {
            int final_index = m_num_points - 1;

            // With IsEndMoving, End is re-read here and in the segment before it, so the tail of
            // the path follows a Transform that moves during play.
            if (m_options.IsEndMoving)
            {
                refresh_end();
            }

            start = (m_transforms[final_index - 1].position + m_transforms[final_index].position) 
                    * 0.5f;
            end = m_transforms[final_index].position;

            position = Vector3.Lerp(start, end, t);
            direction = end - start;
            return;
        }
        else
        {
            if (m_options.IsEndMoving && 
                i >= (m_num_points - 2))
            {
                refresh_end();
            }

            start = (m_transforms[i - 1].position + m_transforms[i].position) * 0.5f;
            end = (m_transforms[i + 1].position + m_transforms[i].position) * 0.5f;
            control = m_transforms[i].position;

            position = get_bezier_interpolate(start, end, control, t);
            direction = get_bezier_direction(start, end, control, t);
            return;
        }
    }

    /// <summary>
    /// Derivative of the quadratic below, 2(1-t)(control-start) + 2t(end-control), expanded;
    /// evaluate uses it only as a facing direction, so its length does not matter.
    /// </summary>
    private Vector3 get_bezier_direction(Vector3 start, Vector3 end, Vector3 control, float t)
    {
        return (2f * start - 4f * control + 2f * end) * t + 2f * control - 2f * start;
    }

    private Vector3 get_bezier_interpolate(Vector3 start, Vector3 end, Vector3 control, float t)
    {
        // Returns start at t = 0 and end at t = 1, which is why the curved segments join the
        // straight end segments at the midpoints.
        float u = 1.0f - t;
        return u*u*start + 2*u*t*control + t*t*end;
    }

    private void apply_waypoint_jitter()
    {
        // Only interior points 1 to m_num_points-2 are jittered here; the option value takes
        // precedence over the serialized one, and both are scaled by this object's X lossy scale.
        if (m_jitter_waypoints == Vector3.zero && 
            m_options.JitterWaypoints == Vector3.zero)
        {
            return;
        }

        //jitter the waypoints right now only, our jitter param could possibly change
        //if animation is already in progress we stop when start and end are hit
        for (int i = 1; i < m_num_points - 1; ++i)
        {
            if (m_options.JitterWaypoints != Vector3.zero)
            {
                m_transforms[i].position = MathHelper.jitter(m_cached_points[i], 
                    m_options.JitterWaypoints * transform.lossyScale.x);
            }
            else if (m_jitter_waypoints != Vector3.zero)
            {
                m_transforms[i].position = MathHelper.jitter(m_cached_points[i], 
                    m_jitter_waypoints * transform.lossyScale.x);
            }
        }
    }

    private void refresh_start()
    {
        if (m_options.Start == null)
        {
            return;
        }

        Vector3 start;

        // Start may be a Transform, read at its current position, or a boxed Vector3. Any other
        // value leaves point 0 as cached but still goes on to jitter.
        Transform start_transform = m_options.Start as Transform;
        if (start_transform != null)
        {
            m_cached_points[0] = start = start_transform.position;
            m_transforms[0].position = start;
        }
        else if (m_options.Start is Vector3?)
        {
            m_cached_points[0] = start = (Vector3?)m_options.Start ?? Vector3.zero;
            m_transforms[0].position = start;
        }

        // Jitter is applied only during a run and always starts from the cached unjittered point,
        // so it never accumulates.
        if (!Playing)
        {
            return;
        }

        if (m_options.JitterStart != Vector3.zero)
        {
            m_transforms[0].position = MathHelper.jitter(m_cached_points[0], 
                m_options.JitterStart * transform.lossyScale.x);
        }
        else if (m_jitter_start != Vector3.zero)
        {
            m_transforms[0].position = MathHelper.jitter(m_cached_points[0], 
                m_jitter_start * transform.lossyScale.x);
        }        
    }

    private void refresh_end()
    {
        if (m_options.End == null)
        {
            return;
        }

        int final_index = m_num_points - 1;
        Vector3 end;

        // Mirrors refresh_start for the final point, writing the Transform and the cache in one
        // chained assignment.
        Transform end_transform = m_options.End as Transform;
        if (end_transform != null)
        {
            m_transforms[final_index].position = m_cached_points[final_index] = 
                end = end_transform.position;
        }
        else if (m_options.End is Vector3?)
        {
            m_transforms[final_index].position = m_cached_points[final_index] = 
                end = (Vector3?)m_options.End ?? Vector3.zero;
        }
        
        if (!Playing)
        {
            return;
        }

        if (m_options.JitterEnd != Vector3.zero)
        {
            m_transforms[final_index].position = MathHelper.jitter(m_cached_points[final_index], 
                m_options.JitterEnd * transform.lossyScale.x);
        }
        else if (m_jitter_end != Vector3.zero)
        {
            m_transforms[final_index].position = MathHelper.jitter(m_cached_points[final_index], 
                m_jitter_end * transform.lossyScale.x);
        }
    }

    private IEnumerator play_coroutine()
    {
        Playing = true;
        m_options.execute_on_play_event();

        refresh_start();
        apply_waypoint_jitter();

        // dt converts frame time into path time. A Duration of 2 gives 0.5 per second, so going
        // from 0 to 1 takes 2 seconds; a Duration of 0 or less counts as 1 second.
        float dt = 1f / (Duration > 0f ? Duration : 1f);
        float t = m_options.T_Start != null ? m_options.T_Start.Value : 0f;
        float t_end = m_options.T_End != null ? m_options.T_End.Value : 1f;

		// The do-while samples at least once even when T_Start is already past T_End.
		do
		{
            evaluate(t);
            t += Time.deltaTime * dt;
            yield return null;
		}
		while (t < t_end);

        // Snaps exactly to t_end, because the last step usually overshoots it.
        evaluate(t_end);

        // Finished handlers run before the options are reset and the object deactivates; Playing
        // stays true until the very end.
        this.m_options.execute_on_finished_event();
        this.m_options.reset();
        this.m_coroutine_play = null;

        gameObject.SetActive(false);
        Playing = false;
        yield break;
    }

    /// <summary>
    /// Recursive bisection on t for a point whose x is within tolerance_x of the wanted x. Each
    /// call halves dt and steps toward x, treating x as growing with t. It returns -1 once t
    /// reaches 1 unmatched or the step drops below TOLERANCE. From t 0 with dt 1, the steps go to
    /// 0.5, then 0.75 or 0.25, and so on.
    /// </summary>
    private float get_t_for_x(float x, float t, float dt, float tolerance_x)
    {
        Vector3 current_position = get_position(t);
        float current_x = current_position.x;

        if (MathHelperZoo.approximately(current_x, x, tolerance_x))
        {
            return t;
        }

        if (t >= 1.0f)
        {
            return -1f;
        }

        dt *= 0.5f;
        if (dt < TOLERANCE)
        {
            return -1f;
        }

        float direction = x < current_x ? -1f : 1f;
        t += dt * direction;

        // Landing on either end snaps t there and passes dt 0, so that end gets one last check and
        // the next halving ends the search.
        if (MathHelperZoo.approximately(t, 0f, TOLERANCE))
        {
            return this.get_t_for_x(x, 0f, 0, tolerance_x);
        }
        else if (MathHelperZoo.approximately(t, 1f, TOLERANCE))
        {
            return this.get_t_for_x(x, 1f, 0, tolerance_x);
        }

        return this.get_t_for_x(x, t, dt, tolerance_x);
    }

    public float get_t_for_x(float x, float tolerance_x)
    {
        // Rejects any x outside the x range of the first and last point Transforms before
        // searching.
        if (x < m_transforms.first().position.x || x > m_transforms.last().position.x)
        {
            return -1f;
        }

        return get_t_for_x(x, 0f, 1f, tolerance_x);
    }

    /// <summary>
    /// Resolves the start the given options would use, without changing any state; if Start is
    /// neither a Transform nor a boxed Vector3, it falls back to CachedPoints.
    /// </summary>
    public Vector3 get_start(Options options)
    {
        Transform end_transform = options.Start as Transform;

        if (end_transform != null)
        {
            return end_transform.position;
        }
        else if (options.Start is Vector3?)
        {
            return ((Vector3?)options.Start).Value;
        }

        return CachedPoints.first();
    }

    public Vector3 get_end(Options options)
    {
        Transform end_transform = options.End as Transform;

        if (end_transform != null)
        {
            return end_transform.position;
        }
        else if (options.End is Vector3?)
        {
            return ((Vector3?)options.End).Value;
        }

        return CachedPoints.last();
    }

    //----------------------------------------------
    // Classes
    //----------------------------------------------
    public class Options
    {
        /// <summary>
        /// Per-play settings. Start and End hold either a Transform or a boxed Vector3. A null
        /// T_Start or T_End, or a Duration of 0 or less, makes the path use its own defaults.
        /// </summary>
        public event Action OnPlayEvent;
        public event Action OnFinishedEvent;

        public object Start;
        public object End;
        public Vector3 JitterStart = Vector3.zero;
        public Vector3 JitterWaypoints = Vector3.zero;
        public Vector3 JitterEnd = Vector3.zero;
        public float? T_Start;
        public float? T_End;
        public float Duration;
        public bool IsEndMoving;
        public bool FaceNextPoint;
        public bool LookAtPath;
        public Options()
        {
        }
        public Options(Options other)
        {
            this.copy(other);
        }
        public void copy(Options other)
        {
            // Copies the delegate references too, so both objects invoke the same handlers;
            // copying an object into itself is skipped.
            if (other == this) { return; }

            this.OnPlayEvent = other.OnPlayEvent;
            this.OnFinishedEvent = other.OnFinishedEvent;

            this.Start = other.Start;
            this.End = other.End;
            this.JitterStart = other.JitterStart;
            this.JitterWaypoints = other.JitterWaypoints;
            this.JitterEnd = other.JitterEnd;
            this.T_Start = other.T_Start;
            this.T_End = other.T_End;
            this.Duration = other.Duration;
            this.IsEndMoving = other.IsEndMoving;
            this.FaceNextPoint = other.FaceNextPoint;
            this.LookAtPath = other.LookAtPath;
        }
        public void clear_event(Action action)
        {
            OnPlayEvent -= action;
            OnFinishedEvent -= action;
        }
        public void clear_events()
        {
            this.OnPlayEvent = null;
            this.OnFinishedEvent = null;
        }
        public void execute_on_play_event()
        {
            if (this.OnPlayEvent != null)
            {
                this.OnPlayEvent();
            }
        }
        public void execute_on_finished_event()
        {
            if (this.OnFinishedEvent != null)
            {
                this.OnFinishedEvent();
            }
        }
        public void reset()
        {
            // Drops all handlers and returns every setting to its default, so the next play starts
            // from a blank set.
            this.OnPlayEvent = null;
            this.OnFinishedEvent = null;
            this.Start = null;
            this.End = null;
            this.JitterStart = Vector3.zero;
            this.JitterWaypoints = Vector3.zero;
            this.JitterEnd = Vector3.zero;
            this.T_Start = null;
            this.T_End = null;
            this.Duration = 0f;
            this.IsEndMoving = false;
            this.FaceNextPoint = false;
            this.LookAtPath = false;
        }
    }

    //----------------------------------------------
    // Properties
    //----------------------------------------------
    public Vector3[] CachedPoints
    {
        get { return m_cached_points; }
    }

    public float Duration
    {
        // The per-play Duration wins only when positive; otherwise the serialized m_duration is
        // used.
        get { return m_options.Duration > 0f ? m_options.Duration : m_duration; }
    }

    public Transform Target
    {
        get { return m_target; }
        set { m_target = value; }
    }

    public bool Playing
    {
        get; private set;
    }

    //----------------------------------------------
    // Const
    //----------------------------------------------
    const string CONTROL_POINT = "ControlPoint";
    const float TOLERANCE = 0.001f;

    //----------------------------------------------
    // Serialize Variables
    //----------------------------------------------
    [HideInInspector,SerializeField]
    private Vector3[] m_cached_points;

    /// <summary>
    /// Live point positions read by evaluate; they equal m_cached_points plus any jitter.
    /// </summary>
    [HideInInspector,SerializeField]
    private Transform[] m_transforms;

    [SerializeField]
    private Transform m_target;

    [SerializeField]
    private bool m_look_at_path;

    [SerializeField]
    private float m_duration;

    /// <summary>
    /// evaluate reads points 0 and 1 and the last two, so at least two points are needed;
    /// set_points accepts only arrays of exactly this length.
    /// </summary>
    [SerializeField,Range(3,40)]
    private int m_num_points = 3;

    [SerializeField]
    private Vector3 m_jitter_start = Vector3.zero;

    [SerializeField]
    private Vector3 m_jitter_waypoints = Vector3.zero;

    [SerializeField]
    private Vector3 m_jitter_end = Vector3.zero;

    //----------------------------------------------
    // Privates
    //----------------------------------------------
    private Options m_options = new Options();
    /// <summary>
    /// Handle passed by reference to TimeHelper; play_coroutine clears it when the run ends.
    /// </summary>
    private Coroutine m_coroutine_play;
}
