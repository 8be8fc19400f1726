/*
 * Drives the sky, lights and fog from the current hour. Update turns the hour into a fraction of
 * the day and samples each curve or gradient there for the sun, moon, ambient light, fog and the
 * skybox's atmosphere and exposure. It also rotates this object's light from the sunrise angle to
 * the sunset angle across the day. A star particle system plays at night, stops emitting in the
 * morning and is deactivated later, and it rotates only while it is not fully stopped. The skybox
 * material is a private copy made in Start and destroyed in OnDestroy.
 */
using Assets.Scripts.HelperClasses;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using UnityEngine;

/// <summary>
/// Class to control the day night cycle
/// </summary>
namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    public class DayNightController : MonoBehaviour
    {
        /// <summary>
        /// All of these are sampled in Update at the day fraction, from 0 to 1.
        /// </summary>
        public Gradient SunLightColorCurve; // Configured from 00.00 to 23.59 hours
        public Gradient AmbientLightColorCurve; // Configured from 00.00 to 23.59 hours
        public AnimationCurve SunIntensityCurve; // Configured from 00.00 to 23.59 hours
        public Gradient DayNightFogColor; // Configured from 00.00 to 23.59 hours
        public AnimationCurve FogDensityCurve; // Configured from 00.00 to 23.59 hours
        public AnimationCurve AtmosphereThicknessCurve; // Configured from 00.00 to 23.59 hours
        public AnimationCurve ExposureCurve; // Configured from 00.00 to 23.59 hours
        public ParticleSystem Stars;
        public Vector3 StarsRotationSpeed;
        public Light Moon;
        public AnimationCurve MoonIntensityCurve; // Configured from 00.00 to 23.59 hours

        public float FogScale = 1.0f;
        /// <summary>
        /// Sun X rotation at the start and end of the day. Update interpolates linearly between the
        /// two.
        /// </summary>
        public float SunRiseXRotation = -25.0f;
        public float SunSetXRotation = 205f;

        /// <summary>
        /// Stars play before StarsStopHour or after StarsStartHour and stop emitting in between.
        /// Their object is deactivated after StarsHardStopHour.
        /// </summary>
        public float StarsStopHour = 4.0f;
        public float StarsStartHour = 22.0f;
        public float StarsHardStopHour = 8.0f;

        /// <summary>
        /// Both start true, so the first night frame starts the particle system and also
        /// reactivates its object.
        /// </summary>
        private bool mStarsStopped = true;
        private bool mStarsHardStopped = true;
        private Light mSunLight;
        private Skybox mSkybox;
        private Material mSkyboxMaterial;
        private Quaternion mNightTimeSunRotation;
        private Vector3 mStartingRotation;

        private float mGameSpeed = 1.0f;
        
        void Start ()
        {
            mSunLight = GetComponent<Light>();
            // Works on a copy of the skybox material, so the per-frame changes do not alter the
            // shared asset. HideAndDontSave keeps the copy out of the hierarchy and out of saved
            // scenes.
            mSkyboxMaterial = new Material(RenderSettings.skybox);
            mSkyboxMaterial.hideFlags = HideFlags.HideAndDontSave;
            RenderSettings.skybox = mSkyboxMaterial;
            mNightTimeSunRotation = new Quaternion();
            mStartingRotation = transform.rotation.eulerAngles;
            mNightTimeSunRotation.eulerAngles = new Vector3(SunRiseXRotation, mStartingRotation.y, mStartingRotation.z);

            Stars.Stop();
            RenderSettings.fog = true;
        }

        private void OnDestroy()
        {
            // The copy is never saved, so it goes with the controller.
            Destroy(mSkyboxMaterial);
        }
        
        // Update is called once per frame
        void Update ()
        {
            float hours = Services.DateTime.GetHourOfDay();
            var time = hours / TimeConstants.kHoursPerDay;

            mSunLight.intensity = SunIntensityCurve.Evaluate(time);

            var moonlight = MoonIntensityCurve.Evaluate(time);
            Moon.intensity = moonlight;
            Moon.enabled = moonlight > 0;

            mSunLight.color = SunLightColorCurve.Evaluate(time);
            RenderSettings.ambientLight = AmbientLightColorCurve.Evaluate(time);
            RenderSettings.fogColor = DayNightFogColor.Evaluate(time);
            RenderSettings.fogDensity = FogDensityCurve.Evaluate(time) * FogScale;
            var atmosphere = AtmosphereThicknessCurve.Evaluate(time);
            mSkyboxMaterial.SetFloat("_AtmosphereThickness", atmosphere);
            var exposure = ExposureCurve.Evaluate(time);
            mSkyboxMaterial.SetFloat("_Exposure", exposure);

            // Rotate.
            var sunrot = Mathf.Lerp(SunRiseXRotation, SunSetXRotation, time);
            // With the default angles, a day fraction of 0.5 gives Lerp(-25, 205, 0.5) = 90, so at
            // midday the light points straight down.
            Quaternion desinedSunDir = new Quaternion();
            desinedSunDir.eulerAngles = new Vector3(sunrot, mStartingRotation.y, mStartingRotation.z);

            transform.rotation = desinedSunDir;

            // Let the stars play or stop their particle system as needed.
            if (hours < StarsStopHour || hours > StarsStartHour)
            {
                // Play and reactivation happen only on the first night frame. With the default
                // hours, 23 starts the stars and 5 stops their emission.
                if(mStarsStopped)
                {
                    mStarsStopped = false;
                    Stars.Play();

                    if (mStarsHardStopped)
                    {
                        Stars.gameObject.SetActive(true);
                        mStarsHardStopped = false;
                    }
                }
            }
            else
            {
                if(!mStarsStopped)
                {
                    mStarsStopped = true;
                    Stars.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }

                // The object stays active between the stop hour and the hard-stop hour so emitted
                // particles can fade. With the defaults, it is deactivated from just after 8 until
                // the next night.
                if (!mStarsHardStopped && hours > StarsHardStopHour)
                {
                    mStarsHardStopped = true;
                    Stars.gameObject.SetActive(false);
                }
            }

            // Rotations only happen when it's visible, to prevent glitches when un-hiding it
            if (!Stars.isStopped)
            {
                Stars.transform.Rotate(StarsRotationSpeed * Time.deltaTime * mGameSpeed);
            }
        }
    }
}
