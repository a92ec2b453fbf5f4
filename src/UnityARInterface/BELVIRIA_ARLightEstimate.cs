using UnityEngine;

namespace UnityARInterface
{
	public class BELVIRIA_ARLightEstimate : MonoBehaviour
	{
		private bool _isInitialized = false;
		public GameObject _ARRoot;

		private float _defaultAmbientIntensity;
		private float _rangeAmbIntensity;
		private Light _light;
		private float _defaultLightIntensity;

		public ReflectionProbe _exteriorReflProbe;
		public ReflectionProbe _interiorReflProbe;

		/// <summary>
		/// Must run before Update does anything; stores scene defaults, and expects at least one
		/// Light under the AR root.
		/// </summary>
		public void Initialize()
		{
			//use default scene setting if ar tracking taken away
			_defaultAmbientIntensity = RenderSettings.ambientIntensity;
			_light = _ARRoot.GetComponentsInChildren<Light>()[0];
			_defaultLightIntensity = _light.intensity;

			_isInitialized = true;
		}

		void Update()
		{
			if(_isInitialized == false)
			{
				return;
			}
			
			float ambientIntensity = 1.0f;

			_light = _ARRoot.GetComponentsInChildren<Light>()[0];
			if(null == _light)
			{
				return;
			}

			ARInterface.LightEstimate estimate = ARInterface.GetInterface().GetLightEstimate();
			// Without ambient intensity support the value stays at 1.0.
			if ((estimate.capabilities & (ARInterface.LightEstimateCapabilities.AmbientIntensity)) == ARInterface.LightEstimateCapabilities.AmbientIntensity)
			{
				ambientIntensity = estimate.ambientIntensity;
			}

			if ((estimate.capabilities & ARInterface.LightEstimateCapabilities.AmbientColorTemperature) == ARInterface.LightEstimateCapabilities.AmbientColorTemperature)
			{
				_light.colorTemperature = estimate.ambientColorTemperature;
			}

			// Colour temperature is still applied above even when estimation is off; intensities
			// are only changed when it is on.
			if (ARInterface.GetInterface().GetLightEstimationState() == false)
			{
				return;
			}

			// normalize against the reference intensity
			float lightNorm = ambientIntensity / 0.18f;
			if (lightNorm < 1f)
			{
				// clamp to acceptable value on the low side
				ambientIntensity = lightNorm * 0.8f;
			}
			else
			{
				// don't allow with range bound value to be greater than 0.8f
				float k = 1f;
				// With k = 1, m = 1.6, so the curve starts at 0.8 for lightNorm 1 and tends toward
				// 1.6 as light grows; lightNorm 3 gives 1.2 before the clamp to 1.
				float m = ((k + 1f) / k) * 0.8f;
				ambientIntensity = m * (1f - (1f / (k * lightNorm + 1f)));
			}

			//clamp/contrain lightEstimation to 0-1 value
			float lightEstimationValue = Mathf.Clamp(ambientIntensity, 0f, 1f);
			RenderSettings.ambientIntensity = lightEstimationValue;
			_light.intensity = _defaultLightIntensity * lightEstimationValue;

			//adjust reflection probe intensity based on ambient intensity
			_exteriorReflProbe.intensity = lightEstimationValue;
			_interiorReflProbe.intensity = lightEstimationValue;
		}
	}
}
