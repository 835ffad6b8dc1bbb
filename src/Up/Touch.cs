using UnityEngine;

namespace Talmeria.Up
{
    /// <summary>
    /// The pointer's state in one frame, in GUI coordinates (origin top left, y down).
    /// </summary>
    public struct InputState
    {
        public enum STATE
        {
            IDLE,                   // not pressed
            CLICK_LEFT,             // pressed this frame
            PUSHED_LEFT,            // held, not dragged
            DRAG_LEFT,              // held and moved past the drag threshold since the press
            RELEASE_LEFT,           // released after a short push without drag (a tap)
            DRAG_RELEASE_LEFT,      // released after a drag
            PUSHED_RELEASE_LEFT,    // released after a long push without drag
        }

        public enum DRAG_DIRECTION
        {
            NONE, UP, DOWN, LEFT, RIGHT
        }

        public STATE state;
        // The dominant axis of the move from the press point, as the finger went on screen;
        // NONE while not pressed or not moved.
        public DRAG_DIRECTION dragDir;
        public Vector2 pos;
        // Horizontal move in pixels over the last frame while pressed. On release it is the
        // last frame's move, so a flick carries its speed.
        public float dragDistanceX;
    }

    /// <summary>
    /// Turns mouse button 0 and the pointer position into one InputState a frame.
    /// </summary>
    public class Touch : Singleton<Touch>
    {
        public enum TouchMode
        {
            CLASSIC
        }

        // A move past this share of the screen's short side makes the push a drag.
        const float DRAG_THRESHOLD = 0.02f;
        // A push held this long (seconds) without drag ends as PUSHED_RELEASE_LEFT.
        const float LONG_PUSH_TIME = 0.5f;

        public TouchMode CurTouchMode { get; set; }

        private InputState current_;
        private int frame_ = -1;
        private bool pressed_;
        private bool dragged_;
        private float pressTime_;
        private Vector2 pressPos_;
        private float lastDeltaX_;

        /// <summary>
        /// Worked out once a frame, on the first read or in Update, so readers see the same state
        /// whatever order they run in.
        /// </summary>
        public InputState CurrentState
        {
            get
            {
                UpdateState();
                return current_;
            }
        }

        private void Update()
        {
            // Keeps presses tracked in frames where no one reads the state.
            UpdateState();
        }

        private void UpdateState()
        {
            if (frame_ == Time.frameCount)
            {
                return;
            }
            frame_ = Time.frameCount;

            Vector3 mouse = Input.mousePosition;
            Vector2 pos = new Vector2(mouse.x, Screen.height - mouse.y);
            float deltaX = pos.x - current_.pos.x;
            current_.pos = pos;

            bool down = Input.GetMouseButtonDown(0);
            if (down)
            {
                pressed_ = true;
                dragged_ = false;
                pressTime_ = Time.realtimeSinceStartup;
                pressPos_ = pos;
                lastDeltaX_ = 0f;
                deltaX = 0f;
            }

            if (!pressed_)
            {
                current_.state = InputState.STATE.IDLE;
                current_.dragDir = InputState.DRAG_DIRECTION.NONE;
                current_.dragDistanceX = 0f;
                return;
            }

            float dx = pos.x - pressPos_.x;
            float dy = pos.y - pressPos_.y;
            float threshold = Mathf.Min(Screen.width, Screen.height) * DRAG_THRESHOLD;
            if (dx * dx + dy * dy > threshold * threshold)
            {
                dragged_ = true;
            }
            current_.dragDir = GetDirection(dx, dy);

            // A press and release within one frame ends here as a tap.
            if (Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0))
            {
                pressed_ = false;
                if (dragged_)
                    current_.state = InputState.STATE.DRAG_RELEASE_LEFT;
                else if (Time.realtimeSinceStartup - pressTime_ >= LONG_PUSH_TIME)
                    current_.state = InputState.STATE.PUSHED_RELEASE_LEFT;
                else
                    current_.state = InputState.STATE.RELEASE_LEFT;

                // The up frame often repeats the last position; the move before it is the flick.
                current_.dragDistanceX = deltaX != 0f ? deltaX : lastDeltaX_;
                return;
            }

            if (down)
                current_.state = InputState.STATE.CLICK_LEFT;
            else if (dragged_)
                current_.state = InputState.STATE.DRAG_LEFT;
            else
                current_.state = InputState.STATE.PUSHED_LEFT;

            current_.dragDistanceX = deltaX;
            lastDeltaX_ = deltaX;
        }

        private static InputState.DRAG_DIRECTION GetDirection(float dx, float dy)
        {
            if (dx == 0f && dy == 0f)
                return InputState.DRAG_DIRECTION.NONE;

            if (Mathf.Abs(dx) >= Mathf.Abs(dy))
                return dx > 0f ? InputState.DRAG_DIRECTION.RIGHT : InputState.DRAG_DIRECTION.LEFT;

            // GUI y grows downward.
            return dy > 0f ? InputState.DRAG_DIRECTION.DOWN : InputState.DRAG_DIRECTION.UP;
        }
    }
}
