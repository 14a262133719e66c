/*
 * Drives a camera through three challenge camera modes, following a target smoothly on x and at a
 * fixed offset on z. Start subscribes handlers to ListenerManager events. Selecting a challenge or
 * clicking a camera type stores the mode and snaps the position, then DOUpdate reapplies that
 * mode's rotation, projection and z offset. DOUpdate runs again whenever the update event fires.
 * DOTween rotations play an intro tilt from -24 to 24 degrees on x and a game-over tilt to -24.
 * Fever events switch the behaviours in feverEffects on or off.
 */
using UnityEngine;
using DG.Tweening;
using TalroDor.Boing.Challenges;


namespace TalroDor.Boing
{
    public class SmoothCamera2D : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it points to the most recently awakened instance.
        /// </summary>
        public static SmoothCamera2D instance;

        public float cameraInitROtationDuration
        {
            get
            {
                return 0.8f;
            }
        }


        public MonoBehaviour[] feverEffects;
        public Camera cam;
        private float speed = 5f;
        public Transform target;

        public float y = 6.4f;

        public Vector3 defaultRotationCameraMode = new Vector3(24f, 0f, 0f);
        private Vector3 defaultPositionCameraModeNormal = new Vector3(0f, 6.4f, -13.22f);
        private Vector3 defaultPositionCameraModeOrtho = new Vector3(0f, 6.4f, -13.22f);
        private Vector3 defaultPositionCameraModeInverse = new Vector3(0f, 6.4f, 30f);

        /// <summary>
        /// Offset added to the target's z in DOUpdate, which first overwrites it with the current
        /// mode's default z.
        /// </summary>
        [System.NonSerialized] public float z = -13.22f;
        float rotationCameraDefault = 24f;
        float rotationCameraStart = -24;

        private Vector3 defaultRotationInvertCameraMode = new Vector3(24f, 180, 0f);
        private Vector3 rotationOrthographicCameraMode = new Vector3(24f, -10f, 0f);

        private CHALLENGE_CAMERA challengeCamera;

        void Awake()
        {
            instance = this;
            cam = GetComponent<Camera>();
            transform.position = defaultPositionCameraModeNormal;
            // Starts tilted to -24 degrees on x, so DOAnimInit can rotate the camera up to 24.
            transform.eulerAngles = Vector3.right * rotationCameraStart;
        }

        void Start()
        {
            // Disables every fever effect, so none stays on from the scene setup.
            OnFeverModeEnd();

            ListenerManager.doUpdateSmoothCamera.AddListener(DOUpdate);
            ListenerManager.onSelectChallenge.AddListener(Init);
            ListenerManager.onClickedChallengeCameraType.AddListener(OnClickedChallengeCameraType);
            ListenerManager.onAnimFadeInStart.AddListener(DOAnimGameOver);
            ListenerManager.onFeverModeStart.AddListener(OnFeverModeStart);
            ListenerManager.onFeverModeEnd.AddListener(OnFeverModeEnd);
            ListenerManager.onSceneLoaded.AddListener(OnSceneLoaded);

            transform.position = defaultPositionCameraModeNormal;
            transform.eulerAngles = Vector3.right * rotationCameraStart;
        }

        void OnSceneLoaded()
        {
            Camera.main.fieldOfView = 70;
        }

        void OnFeverModeStart()
        {
            foreach (MonoBehaviour monoBehaviour in feverEffects)
            {
                monoBehaviour.enabled = true;
            }
        }

        void OnFeverModeEnd()
        {
            foreach (MonoBehaviour monoBehaviour in feverEffects)
            {
                monoBehaviour.enabled = false;
            }
        }

        void OnClickedChallengeCameraType(CHALLENGE_CAMERA _challengeCamera)
        {
            // Switching camera type cancels any active fever effects before the new mode is
            // applied.
            OnFeverModeEnd();

            challengeCamera = _challengeCamera;

            if (cam == null)
            {
                cam = GetComponent<Camera>();
            }

            if (challengeCamera == CHALLENGE_CAMERA.CAMERA_NORMAL)
            {
                transform.position = defaultPositionCameraModeNormal;
                transform.eulerAngles = defaultRotationCameraMode;
            }
            else if (challengeCamera == CHALLENGE_CAMERA.CAMERA_INVERT)
            {
                // Invert keeps its rotation here, and DOUpdate applies the 180-degree yaw only
                // when a target is set.
                cam.orthographic = false;
                transform.position = defaultPositionCameraModeInverse;
            }
            else if (challengeCamera == CHALLENGE_CAMERA.CAMERA_ORTHO)
            {
                cam.orthographic = true;
                transform.position = defaultPositionCameraModeOrtho;
            }

            DOUpdate();
        }

        public void RefreshCameraPosition()
        {
            if (challengeCamera == CHALLENGE_CAMERA.CAMERA_NORMAL)
            {
                transform.position = defaultPositionCameraModeNormal;
                // Normal mode resets to the -24 degree start tilt for DOAnimInit, but the DOUpdate
                // call below replaces it with 24 degrees when a target is set.
                transform.eulerAngles = Vector3.right * rotationCameraStart;
            }
            else if (challengeCamera == CHALLENGE_CAMERA.CAMERA_INVERT)
            {
                cam.orthographic = false;
                transform.position = defaultPositionCameraModeInverse;
            }
            else if (challengeCamera == CHALLENGE_CAMERA.CAMERA_ORTHO)
            {
                cam.orthographic = true;
                transform.position = defaultPositionCameraModeOrtho;
            }

            DOUpdate();
        }

        void Init(ChallengeLevel currentChallenge)
        {
            // The mode comes from the selected challenge level, and the camera position snaps to
            // it straight away.
            challengeCamera = currentChallenge.challengeCamera;
            RefreshCameraPosition();
        }

        public void DOAnimInit(System.Action onUpdate, System.Action onComplete)
        {
            // Stops any running tween on the transform without jumping it to its end, so an
            // earlier intro or game-over rotation does not compete with this one.
            transform.DOKill(false);

            // Only normal mode animates. Other modes invoke each callback once, immediately, so
            // callers get onComplete in every mode.
            if (challengeCamera != CHALLENGE_CAMERA.CAMERA_NORMAL)
            {
                onUpdate();
                onComplete();
                return;
            }


            transform.position = defaultPositionCameraModeNormal;
            transform.eulerAngles = Vector3.right * rotationCameraStart;

            // SetUpdate(true) runs the 0.8 s tween on unscaled time, so it plays even while
            // Time.timeScale is 0. onUpdate fires on every tween step.
            transform.DORotate(Vector3.right * rotationCameraDefault, cameraInitROtationDuration).SetUpdate(true).OnStart(delegate
            {

            }).OnUpdate(delegate
            {
                onUpdate();

            }).OnComplete
                (delegate
                {
                    onComplete();
                });
        }

        void DOAnimGameOver()
        {
            // Tilts to -24 degrees over 2 s on scaled time, and a DOUpdate call during the tween
            // overwrites the rotation directly.
            transform.DORotate(-Vector3.right * rotationCameraDefault, 2.0f).SetEase(Ease.Linear).OnStart(delegate
            {

            });
        }

        void DOUpdate()
        {
            if (cam == null)
            {
                cam = GetComponent<Camera>();
            }

            // Without a target nothing below runs, including the mode's rotation and projection.
            if (!target)
                return;

            if (challengeCamera == CHALLENGE_CAMERA.CAMERA_INVERT)
            {
                this.z = defaultPositionCameraModeInverse.z;
                transform.eulerAngles = defaultRotationInvertCameraMode;
            }
            else if (challengeCamera == CHALLENGE_CAMERA.CAMERA_ORTHO)
            {
                cam.orthographic = true;
                this.z = defaultPositionCameraModeOrtho.z;
                transform.eulerAngles = rotationOrthographicCameraMode;
            }
            else
            {
                cam.orthographic = false;
                this.z = defaultPositionCameraModeNormal.z;
                transform.eulerAngles = defaultRotationCameraMode;
            }

            // x moves toward the target by speed times deltaTime of the remaining gap. At 50 fps,
            // t = 5 * 0.02 = 0.1, so going from 0 toward a target at 10 gives 1. y is left
            // unchanged, and z locks to the target's z plus z, for example 50 + -13.22 = 36.78.
            transform.position = new Vector3(Mathf.Lerp(transform.position.x, target.transform.position.x,
                speed * Time.deltaTime), transform.position.y, target.position.z + z);

        }
    }
}
