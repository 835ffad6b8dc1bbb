/*
 * Plays a short scripted how-to-play demo: a character model is spawned far from the level with
 * its own camera and moved forward, left and right, while an immediate-mode overlay draws a hand
 * icon that mimics the touch gesture for each move, plus two NPC hint icons with captions.
 * ShowTutorial starts the _ShowTutorial coroutine, which builds the scene through
 * MakeCharSelectScene, then steps the shared curState and slide fields while moving the model, and
 * ends with ReleaseScene. DrawGUI reads curState and slide on every GUI pass to pick the hand
 * texture and its offset, and draws nothing while isShow is false. LateUpdate resets the model's
 * root joint after each frame's animation.
 */
using UnityEngine;
using System.Collections;
using Talmeria.Up;

namespace Talmeria.Pizza
{
    public class TutorialGUI : UpBehaviour, UIChild
    {
        /// <summary>
        /// Loaded by MakeCharSelectScene and set to null by ReleaseScene; _ShowTutorial sets isShow
        /// and loads these before its first yield, so DrawGUI never sees them unloaded while
        /// showing.
        /// </summary>
        protected Texture2D txHandUp;
        protected Texture2D txHandPush;
        protected Texture2D txTrail;

        protected Texture2D txNpcHoldUp;
        protected Texture2D txNpcThief;

        /// <summary>
        /// Built in OnAttach; DrawGUI uses both styles without null checks, so OnAttach must have
        /// run before the overlay is shown.
        /// </summary>
        protected Font font = null;
        protected GUIStyle style = null;
        protected GUIStyle npcStyle = null;

        /// <summary>
        /// All three objects are created by MakeCharSelectScene and destroyed by ReleaseScene; a
        /// non-null tutor also makes LateUpdate touch spineRoot.
        /// </summary>
        protected UnityEngine.Camera charCam = null;
        protected GameObject tutor = null;
        protected GameObject plane = null;

        protected PostEffect.EffectType oldEffectType;

        protected bool isShow = false;
        /// <summary>
        /// The "Root_jnt" child of the model, found in MakeCharSelectScene.
        /// </summary>
        protected Transform spineRoot = null;

        /// <summary>
        /// Steps of the drawn gesture: Begin and HandUp show the open hand at rest, HandDown the
        /// pressed hand, HandLeft and HandRight the pressed hand while slide changes, and the two
        /// ...HandUp states the open hand left at the slid position.
        /// </summary>
        protected enum State
        {
            Begin,
            HandDown,
            HandUp,
            HandLeft,
            LeftHandUp,
            HandRight,
            RightHandUp,
        }

        protected State curState = State.Begin;

        /// <summary>
        /// Always returns true and ignores keyHold.
        /// </summary>
        public bool UpdateGUI(bool keyHold)
        {
            return true;
        }

        /// <summary>
        /// Horizontal hand offset in pixels, subtracted from xpos; it grows while HandLeft and
        /// shrinks while HandRight, and starts from zero at each showing.
        /// </summary>
        protected float slide = 0;
        public void DrawGUI()
        {
            if (!IsShow())
                return;
            
            // The title is drawn twice: a black copy one pixel right and down first, then the
            // styled colour on top, giving a drop shadow; GUI.color is global and tints every
            // later draw, so it is set back to white.
            GUI.color = Color.black;
            GUI.Label(new Rect(1, UIRoot.Instance.Scale*20 + 1, Screen.width, Screen.height), StringTable.Get(StringKey.HOW_TO_PLAY), style);
            GUI.color = Color.white;
            GUI.Label(new Rect(0, UIRoot.Instance.Scale * 20, Screen.width, Screen.height), StringTable.Get(StringKey.HOW_TO_PLAY), style);

            // Hand scale, e.g. UI scale 2 gives 1.3, so a 100-pixel texture is drawn 130 pixels
            // wide.
            float sc = UIRoot.Instance.Scale * 0.65f;

            // Landscape puts both NPC icons in the bottom quarter, sized at 20% of the screen
            // height, with left-aligned captions beside them; portrait uses smaller icons (14% of
            // height) and centred captions below them.
            if (Screen.width > Screen.height)
            {
                GUI.DrawTexture(new Rect(Screen.width * 0.05f, Screen.height * 0.75f, Screen.height * 0.2f, Screen.height * 0.2f), txNpcHoldUp);
                GUI.DrawTexture(new Rect(Screen.width * 0.5f, Screen.height * 0.75f, Screen.height * 0.2f, Screen.height * 0.2f), txNpcThief);


                // Both branches share npcStyle, so each sets its own alignment on every pass.
                npcStyle.alignment = TextAnchor.MiddleLeft;
                GUI.color = Color.black;
                // Caption shadows are offset by UIRoot.Instance.Scale pixels, not by one pixel as
                // for the title.
                GUI.Label(new Rect(
                        Screen.width * 0.18f + UIRoot.Instance.Scale, Screen.height * 0.6f + UIRoot.Instance.Scale,
                        Screen.width * 0.25f, Screen.height * 0.5f), StringTable.Get(StringKey.NPC_HOLDUP), npcStyle);

                GUI.color = Color.white;
                GUI.Label(new Rect(
                        Screen.width * 0.18f, Screen.height * 0.6f,
                        Screen.width * 0.25f, Screen.height * 0.5f), StringTable.Get(StringKey.NPC_HOLDUP), npcStyle);

                GUI.color = Color.black;
                GUI.Label(new Rect(
                        Screen.width * 0.63f + UIRoot.Instance.Scale, Screen.height * 0.6f + UIRoot.Instance.Scale,
                        Screen.width * 0.25f, Screen.height * 0.5f), StringTable.Get(StringKey.NPC_THIEF), npcStyle);

                GUI.color = Color.white;
                GUI.Label(new Rect(
                        Screen.width * 0.63f, Screen.height * 0.6f,
                        Screen.width * 0.25f, Screen.height * 0.5f), StringTable.Get(StringKey.NPC_THIEF), npcStyle);
            }
            else
            {
                GUI.DrawTexture(new Rect(Screen.width * 0.13f, Screen.height * 0.65f, Screen.height * 0.14f, Screen.height * 0.14f), txNpcHoldUp);
                GUI.DrawTexture(new Rect(Screen.width * 0.63f, Screen.height * 0.65f, Screen.height * 0.14f, Screen.height * 0.14f), txNpcThief);

                npcStyle.alignment = TextAnchor.UpperCenter;
                GUI.color = Color.black;
                GUI.Label(new Rect(
                        Screen.width * 0.1f + UIRoot.Instance.Scale, Screen.height * 0.8f + UIRoot.Instance.Scale,
                        Screen.width * 0.25f, Screen.height * 0.5f), StringTable.Get(StringKey.NPC_HOLDUP), npcStyle);

                GUI.color = Color.white;
                GUI.Label(new Rect(
                        Screen.width * 0.1f, Screen.height * 0.8f,
                        Screen.width * 0.25f, Screen.height * 0.5f), StringTable.Get(StringKey.NPC_HOLDUP), npcStyle);

                GUI.color = Color.black;
                GUI.Label(new Rect(
                        Screen.width * 0.6f + UIRoot.Instance.Scale, Screen.height * 0.8f + UIRoot.Instance.Scale,
                        Screen.width * 0.25f, Screen.height * 0.5f), StringTable.Get(StringKey.NPC_THIEF), npcStyle);

                GUI.color = Color.white;
                GUI.Label(new Rect(
                        Screen.width * 0.6f, Screen.height * 0.8f,
                        Screen.width * 0.25f, Screen.height * 0.5f), StringTable.Get(StringKey.NPC_THIEF), npcStyle);
            }

            // The hand is anchored at 60% of the width and 40% of the height; slide is subtracted,
            // so a positive slide moves it left. On 1280x720, xpos is 768 and ypos 288, and a
            // slide of 100 draws the hand at x 668.
            float xpos = Screen.width * 0.6f;
            float ypos = Screen.height * 0.4f;
            switch (curState)
            {
                // Begin falls through to the HandUp drawing.
                case State.Begin:
                case State.HandUp:
                    GUI.DrawTexture(
                            new Rect(xpos, ypos, txHandUp.width * sc, txHandUp.height * sc),
                            txHandUp
                    );
                    break;
                // Every case sizes the rect from txHandUp, so the pressed texture is drawn at the
                // open hand's size.
                case State.HandDown:
                    GUI.DrawTexture(
                            new Rect(xpos, ypos, txHandUp.width * sc, txHandUp.height * sc),
                            txHandPush
                    );
                    break;
                // Only the four sideways states apply slide; the others draw at xpos.
                case State.HandLeft:
                    GUI.DrawTexture(
                            new Rect(xpos - slide, ypos, txHandUp.width * sc, txHandUp.height * sc),
                            txHandPush
                    );
                    break;
                case State.LeftHandUp:
                    GUI.DrawTexture(
                            new Rect(xpos - slide, ypos, txHandUp.width * sc, txHandUp.height * sc),
                            txHandUp
                    );
                    break;
                case State.HandRight:
                    GUI.DrawTexture(
                            new Rect(xpos - slide, ypos, txHandUp.width * sc, txHandUp.height * sc),
                            txHandPush
                    );
                    break;
                case State.RightHandUp:
                    GUI.DrawTexture(
                            new Rect(xpos - slide, ypos, txHandUp.width * sc, txHandUp.height * sc),
                            txHandUp
                    );
                    break;
            }
        }

        public void SetShow(bool b)
        {
            isShow = b;
        }

        /// <summary>
        /// Font sizes follow the UI scale and are truncated by the cast, e.g. scale 1.3 gives
        /// 48*1.3 = 62.4, so a title size of 62, and 31 for captions.
        /// </summary>
        public void OnAttach()
        {
            font = Talmeria.Up.Singleton<Talmeria.Up.Resource>.Instance
                    .Load<Font>("Font/Barthowheel Regular");
            style = new GUIStyle();
            style.font = font;
            style.alignment = TextAnchor.UpperCenter;
            style.fontSize = (int)(48 * UIRoot.Instance.Scale);
            style.normal.textColor = Util.ToColor(226, 139, 10);


            npcStyle = new GUIStyle();
            npcStyle.font = font;
            npcStyle.alignment = TextAnchor.MiddleLeft;
            npcStyle.fontSize = (int)(24 * UIRoot.Instance.Scale);
            npcStyle.normal.textColor = Util.ToColor(206, 119, 0);
            // Word wrap keeps captions inside their quarter-width rects.
            npcStyle.wordWrap = true;
        }

        public void OnDettach()
        {
            
        }

        public void OnChangeScreenRatio()
        {
            
        }

        public bool IsShow()
        {
            return isShow;
        }

        public void SetScale( float sc )
        {
            // ugui가 아니기 때문에 스케일을 따로 적용할 필요 없음
        }

        /// <summary>
        /// _ShowTutorial sets isShow before its first yield, so this guard blocks a second demo
        /// even when called twice in the same frame.
        /// </summary>
        public void ShowTutorial()
        {
            if (isShow)
                return;

            StartCoroutine( _ShowTutorial() );
        }

        protected IEnumerator _ShowTutorial()
        {
            SetShow(true);
            // Reset so each showing starts with the hand at xpos.
            slide = 0;

            MakeCharSelectScene();

            // Two seconds of the open hand before the gesture starts.
            yield return new WaitForSeconds(2);

            curState = State.HandDown;
            yield return new WaitForSeconds(0.1f);

            Vector3 beginPos = tutor.transform.position;

            // Forward leg at 120 units per second. At 60 frames per second each frame moves 2
            // units, so the hand lifts after about 11 frames (past 20 units) and the loop ends
            // after about 41 (past 80 units).
            tutor.GetComponent<Animation>().Play("Running");
            while (true)
            {
                tutor.transform.position += Vector3.forward * Time.deltaTime * 120.0f;

                if (Vector3.Distance(tutor.transform.position, beginPos) > 20 && curState == State.HandDown)
                {
                    curState = State.HandUp;
                }

                if (Vector3.Distance(tutor.transform.position, beginPos) > 80)
                    break;
                yield return 0;
            }

            tutor.GetComponent<Animation>().Play("Idle");
            yield return new WaitForSeconds(1);

            // Turn phase: for 0.1 s the model turns toward yaw 90 while the hand slides left at
            // 320 pixels per second times the UI scale. At 650 degrees per second, 0.1 s covers at
            // most 65 of the 90 degrees from the starting yaw of 180, so the next loop keeps
            // calling RotateUpdate.
            curState = State.HandLeft;
            float startTime = Time.time;
            while (true)
            {
                RotateUpdate(90.0f);

                if (curState == State.HandLeft)
                {
                    slide += Time.deltaTime * 320 * UIRoot.Instance.Scale;
                }

                if (startTime + 0.1f < Time.time)
                    break;

                yield return 0;
            }
            
            // Distances for the left leg are measured from where the turn ended.
            beginPos = tutor.transform.position;

            tutor.GetComponent<Animation>().Play("Running");
            while (true)
            {
                RotateUpdate(90.0f);
                
                if (curState == State.HandLeft)
                {
                    slide += Time.deltaTime * 320 * UIRoot.Instance.Scale;
                }

                tutor.transform.position += Vector3.right * Time.deltaTime * 120.0f;

                // This test and the exit test share the 40-unit threshold, so LeftHandUp is set in
                // the same frame the loop ends.
                if (Vector3.Distance(tutor.transform.position, beginPos) > 40 && curState == State.HandLeft)
                {
                    curState = State.LeftHandUp;
                }

                if (Vector3.Distance(tutor.transform.position, beginPos) > 40)
                    break;
                yield return 0;
            }

            tutor.GetComponent<Animation>().Play("Idle");
            yield return new WaitForSeconds(1);

            // Turns toward yaw -90 and moves the hand back right at the same rate, so after 0.1 s
            // slide has dropped by about 32 times the UI scale.
            curState = State.HandRight;
            startTime = Time.time;
            while (true)
            {
                RotateUpdate(-90.0f);

                if (curState == State.HandRight)
                {
                    slide -= Time.deltaTime * 320 * UIRoot.Instance.Scale;
                }

                if (startTime + 0.1f < Time.time)
                    break;

                yield return 0;
            }

            beginPos = tutor.transform.position;

            tutor.GetComponent<Animation>().Play("Running");
            while (true)
            {
                RotateUpdate(-90.0f);

                if (curState == State.HandRight)
                {
                    slide -= Time.deltaTime * 320 * UIRoot.Instance.Scale;
                }

                tutor.transform.position += -Vector3.right * Time.deltaTime * 120.0f;

                if (Vector3.Distance(tutor.transform.position, beginPos) > 40 && curState == State.HandRight)
                {
                    curState = State.RightHandUp;
                }

                if (Vector3.Distance(tutor.transform.position, beginPos) > 40)
                    break;
                yield return 0;
            }

            tutor.GetComponent<Animation>().Play("Idle");
            yield return new WaitForSeconds(0.2f);

            // A second rightward leg: curState returns to HandRight so the hand presses again and
            // keeps sliding right over another 40 units.
            beginPos = tutor.transform.position;

            tutor.GetComponent<Animation>().Play("Running");
            curState = State.HandRight;
            while (true)
            {
                RotateUpdate(-90.0f);

                if (curState == State.HandRight)
                {
                    slide -= Time.deltaTime * 320 * UIRoot.Instance.Scale;
                }

                tutor.transform.position += -Vector3.right * Time.deltaTime * 120.0f;

                if (Vector3.Distance(tutor.transform.position, beginPos) > 40 && curState == State.HandRight)
                {
                    curState = State.RightHandUp;
                }

                if (Vector3.Distance(tutor.transform.position, beginPos) > 40)
                    break;
                yield return 0;
            }

            tutor.GetComponent<Animation>().Play("Idle");
            // Holds the idle pose for 2.5 s before tearing the scene down; ReleaseScene also hides
            // the overlay.
            yield return new WaitForSeconds(2.5f);

            ReleaseScene();

            SetShow(false);
        }

        #region Char Rotate

        /// <summary>
        /// Degrees per second used by RotateUpdate.
        /// </summary>
        public float GetRotateSpeed()
        {
            return 650;
        }

        /// <summary>
        /// Turns the model's yaw toward goalAngle along the shorter way, by at most speed times
        /// frame time and never past the goal. E.g. yaw 180, goal 90, frame time 0.02: DeltaAngle
        /// is -90, the step is min(13, 90) = 13, so the new yaw is 167.
        /// </summary>
        protected void RotateUpdate(float goalAngle)
        {
            float curAngle = tutor.transform.eulerAngles.y;

            // 목표각과의 각도차를 구한다.
            float deltaAngle = Mathf.DeltaAngle(curAngle, goalAngle);

            if (deltaAngle < 0)
            {
                curAngle -= Mathf.Min(Time.deltaTime * GetRotateSpeed(), Mathf.Abs(deltaAngle));
            }
            else
            {
                curAngle += Mathf.Min(Time.deltaTime * GetRotateSpeed(), deltaAngle);
            }

            // obj의 각도 변화가 있는가?
            if (!Util.Same(tutor.transform.eulerAngles.y, curAngle))
            {
                // 각도 갱신
                tutor.transform.eulerAngles = new Vector3(tutor.transform.eulerAngles.x, curAngle, tutor.transform.eulerAngles.z);
            }
        }

        /// <summary>
        /// LateUpdate runs after animation is applied, so setting the root joint back to local zero
        /// cancels any translation the running clip puts on it, leaving position to the coroutine.
        /// </summary>
        private void LateUpdate()
        {
            if (tutor != null)
            {
                spineRoot.localPosition = Vector3.zero;
            }
        }
        #endregion


        /// <summary>
        /// The model and the camera sit around height 5000, and the camera renders only the
        /// RandomBox layer with depth 1 and a solid background, so it shows just the model against
        /// a flat colour.
        /// </summary>
        protected void MakeCharSelectScene()
        {
            txHandUp = Talmeria.Up.Singleton<Talmeria.Up.Resource>.Instance.Load<Texture2D>("UI/hand_01");
            txHandPush = Talmeria.Up.Singleton<Talmeria.Up.Resource>.Instance.Load<Texture2D>("UI/hand_02");
            txTrail = Talmeria.Up.Singleton<Talmeria.Up.Resource>.Instance.Load<Texture2D>("UI/drag");

            txNpcHoldUp = Talmeria.Up.Singleton<Talmeria.Up.Resource>.Instance.Load<Texture2D>("UI/how_g");
            txNpcThief = Talmeria.Up.Singleton<Talmeria.Up.Resource>.Instance.Load<Texture2D>("UI/how_h");

            GameObject camObj = new GameObject("CharCamera");
            charCam = camObj.AddComponent<UnityEngine.Camera>();
            charCam.transform.position = new Vector3(0.0f, 5200, 360);
            charCam.transform.eulerAngles = new Vector3(0, 180, 0);
            charCam.clearFlags = CameraClearFlags.SolidColor;
            charCam.backgroundColor = Util.ToColor(255, 243, 171);
            charCam.depth = 1;
            charCam.nearClipPlane = 10;
            charCam.farClipPlane = 1000;
            charCam.cullingMask = LayerMask.GetMask("RandomBox");
            charCam.fieldOfView = 35;
            // The main camera stays disabled until ReleaseScene re-enables it.
            Talmeria.Up.Singleton<Talmeria.Up.Camera>.Instance.Main.enabled = false;

            tutor = Talmeria.Up.Singleton<Talmeria.Up.Resource>.Instance.LoadInstance<GameObject>("Char/prefabs/Streetman");
            // Moves the whole hierarchy to RandomBox, the only layer charCam renders.
            Util.SetLayerChild(tutor.transform, LayerMask.NameToLayer("RandomBox"));

            spineRoot = Util.FindChild(tutor.transform, "Root_jnt");

            CharBase charBase = tutor.GetComponent<CharBase>();
            // Removes the model's AudioListener and disables CharBase, leaving its movement and
            // rotation to the coroutine.
            Destroy(tutor.GetComponent<AudioListener>());
            charBase.enabled = false;

            SetShaderDefault(tutor);

            tutor.transform.position = new Vector3(0, 5000, 0);
            // Yaw starts at 180; RotateUpdate later turns it toward 90 and -90.
            tutor.transform.Rotate(Vector3.up, 180);

            plane = Talmeria.Up.Singleton<Talmeria.Up.Resource>.Instance.LoadInstance<GameObject>("Effect/Plane");
            // Aims at the model's origin, then adds 5 degrees of pitch.
            charCam.transform.LookAt(tutor.transform);
            charCam.transform.localEulerAngles = new Vector3(charCam.transform.localEulerAngles.x + 5,
                                                             charCam.transform.localEulerAngles.y,
                                                             charCam.transform.localEulerAngles.z);
        }

        /// <summary>
        /// Also called when the demo ends; the null checks allow repeat calls, and the main camera
        /// is re-enabled and the overlay hidden even if nothing was built.
        /// </summary>
        public void ReleaseScene()
        {
            // Stops the demo coroutine as well, so it cannot reach the objects destroyed below
            // when this is called early.
            StopAllCoroutines();

            txHandUp = null;
            txHandPush = null;
            txTrail = null;

            txNpcHoldUp = null;
            txNpcThief = null;

            // The null checks make repeated calls harmless.
            if (plane != null)
            {
                GameObject.Destroy(plane);
                plane = null;
            }

            if (charCam != null)
            {
                GameObject.Destroy(charCam.gameObject);
                charCam = null;
            }

            if (tutor != null)
            {
                GameObject.Destroy(tutor);
                tutor = null;
            }
            // Re-enabled unconditionally, even if no scene was built.
            Talmeria.Up.Singleton<Talmeria.Up.Camera>.Instance.Main.enabled = true;
            SetShow(false);
        }
        #region 쉐이더 설정

        /// <summary>
        /// Sets the built-in Diffuse shader on every material of every renderer under the model,
        /// looking it up by name for each material.
        /// </summary>
        protected void SetShaderDefault(GameObject charObj)
        {
            Renderer[] renders = charObj.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renders.Length; ++i)
            {
                for (int j = 0; j < renders[i].materials.Length; ++j)
                {
                    renders[i].materials[j].shader = Shader.Find("Diffuse");
                }
            }
        }

        #endregion
    }
}
