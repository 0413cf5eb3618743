/*
 * Samples a position along a polyline of Points, driven by elapsed time. set_points or init store
 * the points and duration and sum the segment lengths. update adds frame time, turns time over
 * duration into RawT clamped to [0,1], samples with the PathType's method, then check_for_complete
 * applies the WrapMode. Linear spreads RawT evenly over segments whatever their length,
 * LinearUniform spreads it by distance, and Bezier curves between neighbour midpoints.
 * m_current_time and m_is_pinging carry state between update calls.
 */
using UnityEngine;

public class PathBaseSimple
{
    //----------------------------------------
    // Public Properties
    //----------------------------------------
    public Vector3[] Points
    {
        get;
        set;
    }
    public float RawT
    {
        get;
        private set;
    }
    public bool IsComplete
    {
        get;
        private set;
    }
    //----------------------------------------
    // Constructor
    //----------------------------------------
    public PathBaseSimple(PathType path_type, WrapMode wrap_mode = WrapMode.Once)
    {
        this.m_path_type = path_type;
        this.m_wrap_mode = wrap_mode;
    }
    //----------------------------------------
    // Public Methods
    //----------------------------------------    
    public Vector3 init(Vector3[] points, float duration, PathType path_type, WrapMode wrap_mode = WrapMode.Once)
    {
        // Unlike set_points, init restarts the clock at 0 before evaluating.
        this.m_path_type = path_type;
        this.m_wrap_mode = wrap_mode;
        this.m_current_time = 0f;

        return this.set_points(points, duration);
    }
    /// <summary>
    /// Keeps the current time, so replacing points mid-run continues from the same fraction. The
    /// array is stored by reference, so later edits to it change the path.
    /// </summary>
    public Vector3 set_points(Vector3[] points, float duration)
    {
        this.m_duration = duration;
        this.Points = points;

        this.m_distance = 0f;
        for (int i = 0; i < points.Length - 1; ++i)   
        {
            this.m_distance += Vector3.Distance(points[i], points[i + 1]);
        }

        return this.update(0f);
    }
    /// <summary>
    /// Jumps to an absolute time and evaluates through update(0), so wrap handling and IsComplete
    /// are refreshed too.
    /// </summary>
    public Vector3 set_time(float time)
    {
        this.m_current_time = time;
        return this.update(0f);
    }
    /// <summary>
    /// Evaluates at 0 directly, leaving RawT, IsComplete and the ping-pong direction as they were.
    /// </summary>
    public Vector3 reset_to_beginning()
    {
        this.m_current_time = 0f;
        return this.evaluate(0f);
    }
    public Vector3 update(float delta_time)
    {
        this.m_current_time += delta_time;
        // Duration 2 and time 0.5 give RawT 0.25; any time past the duration clamps to 1.
        this.RawT = Mathf.Clamp01(this.m_current_time / this.m_duration);

        // While pinging, the path runs backwards, and m_current_time restarts from 0 on each leg.
        if (this.m_is_pinging)
        {
            this.RawT = 1f - this.RawT;
        }

        Vector3 result = this.evaluate(this.RawT);
        this.check_for_complete();

        return result;
    }    
    //----------------------------------------
    // Private Methods
    //----------------------------------------
    private Vector3 evaluate(float raw_t)
    {
        if (this.Points == null || this.Points.Length == 0)
        {
            return Vector3.zero;
        }

        if (this.m_path_type == PathType.Bezier)
        {
            return this.evaluate_bezier(raw_t);
        }
        else if (this.m_path_type == PathType.Linear)
        {
            return this.evaluate_linear(raw_t);
        }
        else if (this.m_path_type == PathType.LinearUniform)
        {
            return this.evaluate_linear_uniform(raw_t);
        }

        return this.Points[0];
    }
    /// <summary>
    /// Needs at least two points. With 3 points, raw_t 0.75 becomes 1.5, i = 1 and t = 0.5: halfway
    /// from Points[1] to Points[2]. raw_t 1 becomes 2, i clamps to 1 and t = 1, which is the last
    /// point.
    /// </summary>
    private Vector3 evaluate_linear(float raw_t)
    {
        raw_t = raw_t * (this.Points.Length - 1);
        int i = Mathf.Clamp(Mathf.FloorToInt(raw_t), 0, this.Points.Length - 2);
        float t = raw_t - i;

        Vector3 start = this.Points[i];
        Vector3 end = this.Points[i + 1];

        return Vector3.Lerp(start, end, t);
    }
    /// <summary>
    /// Walks segments until the accumulated length reaches the target distance. For points (0,0,0),
    /// (3,0,0), (3,4,0), the total is 7, so raw_t 0.5 means 3.5. That is 0.5 into the second
    /// segment, giving (3,0.5,0).
    /// </summary>
    private Vector3 evaluate_linear_uniform(float raw_t)
    {
        // A zero total means every point coincides, so the first one is returned.
        if (m_distance == 0f)
        {
            return this.Points[0];
        }

        float t = raw_t * this.m_distance;
        float d = 0;

        for (int i = 0 ; i < this.Points.Length - 1 ; ++i)
        {
            Vector3 start = this.Points[i];
            Vector3 end = this.Points[i + 1];
            float dist = Vector3.Distance(start, end);
            if(t <= d + dist)
            {
                return start + (end - start).normalized * (t - d);
            }
            d += dist;
        }

        return this.Points.last();
    }
    /// <summary>
    /// Length segments, straight at both ends and quadratic between neighbour midpoints with
    /// Points[i] as control; needs at least two points.
    /// </summary>
    private Vector3 evaluate_bezier(float raw_t)
    {
        raw_t = raw_t * this.Points.Length;
        int i = Mathf.Clamp(Mathf.FloorToInt(raw_t), 0, this.Points.Length - 1);
        float t = raw_t - i;

        Vector3 start = Vector3.zero;
        Vector3 end = Vector3.zero;

        if (i == 0)
        {
            start = this.Points[0];
            end = (this.Points[1] + this.Points[0]) * 0.5f;

            return Vector3.Lerp(start, end, t);
        }
        else if (i == this.Points.Length - 1)
        {
            int final_index = this.Points.Length - 1;
            start = (this.Points[final_index - 1] + this.Points[final_index]) * 0.5f;
            end = this.Points[final_index];

            return Vector3.Lerp(start, end, t);
        }
        else
        {
            start = (this.Points[i - 1] + this.Points[i]) * 0.5f;
            end = (this.Points[i + 1] + this.Points[i]) * 0.5f;
            Vector3 control = this.Points[i];

            return bezier_interpolate(start, end, control, t);
        }
    }
    private Vector3 bezier_interpolate(Vector3 start, Vector3 end, Vector3 control, float t)
    {
        //used a quadratic but could use other versions
        //for instance:
        //pos= (1-t)^3 * p0 + 3(1-t)^2 * t * p1 + 3(1-t) * t^2 * p2 + t^3 * p3
        float u = 1.0f - t;
        return u*u*start + 2*u*t*control + t*t*end;
    }
    private void check_for_complete()
    {
        // IsComplete is recomputed on every call; an empty path counts as complete, while Loop and
        // PingPong never set it.
        this.IsComplete = false;

        if (this.Points == null || this.Points.Length == 0)
        {
            this.IsComplete = true;
            return;
        }

        if (this.m_wrap_mode == WrapMode.Once || this.m_wrap_mode == WrapMode.ClampForever)
        {
            if (this.m_current_time >= this.m_duration)
            {
                this.IsComplete = true;
                this.evaluate(1f);
            }
        }
        else if (this.m_wrap_mode == WrapMode.Default || this.m_wrap_mode == WrapMode.Once)
        {
            if (this.m_current_time >= this.m_duration)
            {
                this.IsComplete = true;
                this.evaluate(0f);
            }
        }
        else if (this.m_wrap_mode == WrapMode.PingPong)
        {
            // Reaching the duration flips direction and restarts time at 0, so the next leg's RawT
            // runs from 1 back to 0 through the 1 - RawT in update.
            if (this.m_current_time >= this.m_duration)
            {
                this.m_is_pinging = !this.m_is_pinging;
                this.m_current_time = 0f;
                this.evaluate(this.m_is_pinging ? 1f : 0f);
            }
            else if (this.m_current_time < 0f)
            {
                this.m_is_pinging = false;
                this.evaluate(0f);
            }
        }
        else if (this.m_wrap_mode == WrapMode.Loop)
        {
            // Time restarts at 0 and any excess past the duration is dropped: with duration 1, a
            // time of 1.02 restarts at 0, not 0.02.
            if (this.m_current_time >= this.m_duration)
            {
                this.m_current_time = 0f;
                this.evaluate(1f);
            }
        }
    }    
    //----------------------------------------
    // Privates
    //----------------------------------------
    private PathType m_path_type = PathType.Linear;
    private WrapMode m_wrap_mode = WrapMode.Once;
    private float m_duration = 1.0f;
    private float m_distance;
    private float m_current_time;
    private bool m_is_pinging;
}
