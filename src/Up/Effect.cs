/*
 * Manages particle effects and the two cameras that render them over the main view. Camera2D
 * lazily turns this singleton's own object into an orthographic camera for the Effect2D layer.
 * Camera3D finds or builds a child camera under the main camera for the Effect3D layer, and
 * LateUpdate keeps that camera's projection matched to the main camera. The other methods turn an
 * effect object's particle systems on or off at once or after a delay, or fade their start colour
 * and then destroy the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Talmeria.Up
{
    public class Effect : Singleton<Effect>
    {
        private UnityEngine.Camera camera2D_;
        private UnityEngine.Camera camera3D_;

        Vector3 EFFECT_HIDE_POS = new Vector3(0f, -500f, 0f);
        Vector3 EFFECT_CAMERA_2D_POS = new Vector3(0f, 500f, 0f);

        public UnityEngine.Camera Camera2D
        {
            get
            {
                if (camera2D_ == null)
                {
                    camera2D_ = RegistComponent<UnityEngine.Camera>();
                    camera2D_.orthographic = true;
                    camera2D_.fieldOfView = 45f;
                    camera2D_.nearClipPlane = 0.5f;
                    camera2D_.farClipPlane = 100f;
                    // A depth-only clear keeps the image already drawn by earlier cameras, so
                    // effects draw over it.
                    camera2D_.clearFlags = CameraClearFlags.Depth;
                    camera2D_.renderingPath = RenderingPath.Forward;
                    camera2D_.cullingMask = 1 << UnityEngine.LayerMask.NameToLayer("Effect2D");
                    // Moves this object to EFFECT_CAMERA_2D_POS, 1000 units above where hidden
                    // effects are parked.
                    transform.position = EFFECT_CAMERA_2D_POS;
                    tag = Tags.GetTagStr(Tags.Tag.EffectCamera2D);
                }
                return camera2D_;
            }
        }

        public UnityEngine.Camera Camera3D
        {
            get
            {
                // Unity's bool conversion is also false for a destroyed camera, so a lost effect
                // camera is rebuilt on the next access.
                if (!camera3D_)
                {
                    GameObject mainCamObj = GameObject.FindWithTag(Tags.GetTagStr(Tags.Tag.MainCamera));
                    if (mainCamObj == null)
                    {
                        Log.Error("Effect : Camera3D : mainCamObj == null");
                        return null;   
                    }

                    // Reuses a child found by the EffectCamera3D tag string. Otherwise it creates
                    // one with zero local position and rotation, so the new camera shares the main
                    // camera's position and rotation.
                    Transform camTrans = Util.FindChild(mainCamObj.transform, Tags.GetTagStr(Tags.Tag.EffectCamera3D));
                    if (camTrans == null)
                    {
                        GameObject camObj = new GameObject(Tags.GetTagStr(Tags.Tag.EffectCamera3D));
                        camObj.transform.parent = mainCamObj.transform;
                        camObj.transform.localPosition = Vector3.zero;
                        camObj.transform.localRotation = Quaternion.identity;
                        camTrans = camObj.transform;
                        camObj.tag = Tags.GetTagStr(Tags.Tag.EffectCamera3D);
                    }

                    camera3D_ = camTrans.GetComponent<UnityEngine.Camera>();
                    if (camera3D_ == null)
                    {
                        camera3D_ = camTrans.gameObject.AddComponent<UnityEngine.Camera>();
                    }
                    UnityEngine.Camera mainCam = mainCamObj.GetComponent<UnityEngine.Camera>();
                    camera3D_.orthographic = mainCam.orthographic;
                    camera3D_.fieldOfView = mainCam.fieldOfView;
                    camera3D_.nearClipPlane = mainCam.nearClipPlane;
                    camera3D_.farClipPlane = mainCam.farClipPlane;
                    camera3D_.clearFlags = CameraClearFlags.Depth;
                    camera3D_.renderingPath = RenderingPath.Forward;
                    camera3D_.cullingMask = 1 << UnityEngine.LayerMask.NameToLayer("Effect3D");
                }
                return camera3D_;
            }
        }

        private void LateUpdate()
        {
            // With no main-camera object the getter logs an error and returns null on every frame,
            // and syncing is skipped.
            if (Camera3D != null)
            {
                UnityEngine.Camera mainCam = Singleton<Camera>.Instance.Main;
                if (mainCam.fieldOfView != Camera3D.fieldOfView)
                    Camera3D.fieldOfView = mainCam.fieldOfView;
                if (mainCam.orthographic != Camera3D.orthographic)
                    Camera3D.orthographic = mainCam.orthographic;
                if (mainCam.nearClipPlane != Camera3D.nearClipPlane)
                    Camera3D.nearClipPlane = mainCam.nearClipPlane;
                if (mainCam.farClipPlane != Camera3D.farClipPlane)
                    Camera3D.farClipPlane = mainCam.farClipPlane;
            }
        }

        public void ShowEffect(GameObject effect)
        {
            if (effect == null)
            {
                return;
            }

            effect.SetActive(true);

            // Collected after activation; by default GetComponentsInChildren skips children that
            // are themselves inactive.
            ParticleSystem[] particleSystems = effect.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in particleSystems)
            {
                ps.Play();
            }
        }

        public void HideEffect(GameObject effect)
        {
            if (effect == null)
            {
                return;
            }

            ParticleSystem[] particleSystems = effect.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in particleSystems)
            {
                // Systems that have already finished are left alone. Live ones are cleared of
                // particles and stopped before the object is deactivated and parked at
                // EFFECT_HIDE_POS.
                if (ps != null && ps.IsAlive())
                {
                    ps.Clear();
                    ps.Stop();
                }
            }
            effect.SetActive(false);
            effect.transform.position = EFFECT_HIDE_POS;
        }

        public static bool IsPlaying(GameObject effect)
        {
            // Reports only whether the object is active, not whether any particle is still alive;
            // HideEffect is what deactivates it.
            return effect.activeSelf;
        }

        public void HideEffectDelayed(GameObject effect, float s)
        {
            // The coroutine runs on this singleton, so it depends on this object staying active,
            // not on the effect.
            StartCoroutine(_HideEffectDelayed(effect, s));
        }

        IEnumerator _HideEffectDelayed(GameObject effect, float s)
        {
            yield return new WaitForSeconds(s);
            HideEffect(effect);
        }

        public void DestroyEffectColorOff(float s, GameObject obj)
        {
            StartCoroutine(_DestoryEffectColorOff(s, obj));
        }

        IEnumerator _DestoryEffectColorOff(float s, GameObject obj)
        {
            float startTime = Time.time;
            ParticleSystem[] pss = obj.GetComponentsInChildren<ParticleSystem>();
            while (startTime + s > Time.time)
            {
                foreach (ParticleSystem ps in pss)
                {
                    // Each frame, every channel including alpha drops by that frame's deltaTime,
                    // so a full channel reaches 0 after about one second. startColor only affects
                    // particles emitted afterwards, and a shorter s destroys the object before the
                    // fade completes.
                    Color c = ps.startColor;
                    float delta = Time.deltaTime;
                    c.r = Mathf.Max(c.r - delta, 0);
                    c.g = Mathf.Max(c.g - delta, 0);
                    c.b = Mathf.Max(c.b - delta, 0);
                    c.a = Mathf.Max(c.a - delta, 0);
                    ps.startColor = c;
                }
                yield return 0;
            }
            Destroy(obj);
        }
    }
}
