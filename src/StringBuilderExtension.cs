/*
 * Appends light-estimation debug lines to a string builder: ambient intensity and color
 * temperature only when the AR interface reports that capability, then always the global shader
 * float _GlobalLightEstimation, with each line ending in a newline.
 */
using System.Text;
using UnityEngine;
using UnityARInterface;

public static class StringBuilderExtension {
  public static void AppendLightEstimate(this StringBuilder sb) {
    var estimate = ARInterface.GetInterface().GetLightEstimate();
    if ((estimate.capabilities & ARInterface.LightEstimateCapabilities.AmbientIntensity) ==
          ARInterface.LightEstimateCapabilities.AmbientIntensity) {
      sb.Append("light intensity: " + estimate.ambientIntensity + "\n");
    }
    if ((estimate.capabilities & ARInterface.LightEstimateCapabilities.AmbientColorTemperature) ==
          ARInterface.LightEstimateCapabilities.AmbientColorTemperature) {
      sb.Append("light temperature: " + estimate.ambientColorTemperature + "\n");
    }
    var ar = Shader.GetGlobalFloat("_GlobalLightEstimation");
    sb.Append("light estimate: " + ar + "\n");
  }
}
