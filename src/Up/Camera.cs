/*
 * Wraps the scene's main camera as a singleton component and adds eased look-at, field-of-view and
 * shake effects to it. Main fetches UnityEngine.Camera.main on first use and makes sure it carries
 * a ScreenShot component, which GrabScreen exposes. The look-at and field-of-view modes are
 * switched on by their start methods and advanced by Update every frame. They keep running until
 * their Off methods are called, while a shake runs as its own coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Talmeria.Up
{
    public class Camera : Singleton<Camera>
    {
        protected UnityEngine.Camera main_;
        public UnityEngine.Camera Main
        {
            get
            {
                // Unity's null check is also true for a destroyed camera, so a replaced main
                // camera is picked up on the next access.
                if (main_ == null)
                {
                    main_ = UnityEngine.Camera.main;
                    GrabScreen = main_.GetComponent<ScreenShot>();
                    if (GrabScreen == null)
                    {
                        GrabScreen = main_.gameObject.AddComponent<ScreenShot>();
                    }
                }

                return main_;
            }
        }

        public ScreenShot GrabScreen { get; set; }

        protected bool isSmoothLookAt = false;
        protected float smoothLookAtSpeed = 1f;
        protected UnityEngine.Vector3 smoothLookAtPos = UnityEngine.Vector3.zero;
        protected Transform smoothLookAtTrans;
        protected Quaternion originRotation = Quaternion.identity;

        protected bool isShaking;
        protected bool isSmoothFov;
        protected float smoothFovSpeed = 1f;
        protected float smoothFovGoal;
        protected float originFov;

        private void Update()
        {
            if (isSmoothLookAt)
            {
                UpdateSmoothLookAt();
            }

            if (isSmoothFov)
            {
                UpdateSmoothFov();
            }
        }

        public void SmoothLookAt(Transform trans, float speed = 1f)
        {
            isSmoothLookAt = true;
            smoothLookAtTrans = trans;
            smoothLookAtSpeed = speed;
            // Rotation is recorded on every call, so a second call mid-turn makes SmoothLookAtOff
            // restore that in-between rotation, not the one from before the first call.
            originRotation = Main.transform.rotation;
        }

        public void SmoothLookAt(Vector3 pos, float speed = 1f)
        {
            isSmoothLookAt = true;
            smoothLookAtTrans = null;
            smoothLookAtPos = pos;
            smoothLookAtSpeed = speed;
            originRotation = Main.transform.rotation;
        }

        public void SmoothLookAtOff(bool isRestoreRotation = true)
        {
            isSmoothLookAt = false;
            smoothLookAtTrans = null;
            if (isRestoreRotation)
                Main.transform.rotation = originRotation;
        }

        protected void UpdateSmoothLookAt()
        {
            Vector3 goalPos = smoothLookAtPos;
            // A transform target overrides the fixed position and is followed as it moves.
            if (smoothLookAtTrans != null)
                goalPos = smoothLookAtTrans.position;

            Vector3 dir = goalPos - Main.transform.position;
            Quaternion goalRotation = Quaternion.identity;
            // A target at the camera's own position gives no direction, so the goal falls back to
            // the identity rotation.
            if (dir != Vector3.zero && dir.sqrMagnitude > 0)
                goalRotation = Quaternion.LookRotation(dir, Vector3.up);

            // Slerps by speed*deltaTime of the remaining angle each frame, about 1.7% at 60 fps
            // and speed 1, so the turn eases in and never switches itself off.
            Main.transform.rotation = Quaternion.Slerp(Main.transform.rotation, goalRotation, smoothLookAtSpeed * Time.deltaTime);
        }

        public void Shake(float range = 2f, float interval = 0.05f, float shakeTime = 0.5f)
        {
            // Calls made during a shake are ignored rather than queued or restarted.
            if (isShaking)
                return;

            isShaking = true;
            StartCoroutine(Shake_(range, interval, shakeTime));
        }
        IEnumerator Shake_(float range, float interval, float shakeTime)
        {
            float startTime = Time.time;
            // Time is checked only after each interval, so the shake can run up to one interval
            // past shakeTime.
            while (Time.time < startTime + shakeTime)
            {
                Vector3 newAddPos = new Vector3(Random.Range(-range, range), Random.Range(-range, range), Random.Range(-range, range));
                // The offset is added in world space, so undoing it after the interval returns the
                // camera even if a look-at turned it meanwhile; the net movement is zero.
                Main.transform.position += newAddPos;
                yield return new WaitForSeconds(interval);
                Main.transform.position -= newAddPos;
            }
            isShaking = false;
        }

        public void SmoothFov(float goalFov, float speed = 1f)
        {
            isSmoothFov = true;
            // Like the look-at origin, this value is recorded on every call.
            originFov = Main.fieldOfView;
            smoothFovGoal = goalFov;
            smoothFovSpeed = speed;
        }

        public void SmoothFovOff(bool isRestoreFov = true)
        {
            isSmoothFov = false;
            if (isRestoreFov)
                Main.fieldOfView = originFov;
        }

        protected void UpdateSmoothFov()
        {
            Main.fieldOfView = Util.FloatIncrease(Main.fieldOfView, smoothFovGoal, Time.deltaTime * smoothFovSpeed);
        }
    }
}
