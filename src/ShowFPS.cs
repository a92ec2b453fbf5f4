/*
 * Shows a frame-rate readout in a UI text each frame: the current rate, its minimum and maximum,
 * and a histogram of frames per rate band, both for the current window and since start. Every 5
 * seconds the window's minimum, maximum and band counts restart, while the totals are never
 * cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class ShowFPS : MonoBehaviour {
  public Text __text;
  float _time = _timeReset;
  const float _timeReset = 5.0f;

  int[]               _slotCounter;
  int[]               _slotCounterTotal;
  int _min = int.MaxValue;
  int _max = int.MinValue;
  public bool _showLighEstimate { get; set; }

  /// <summary>
  /// Band i counts rates below ceiling i that no earlier band caught, and an extra last band takes
  /// 60 and up; a rate of 30 lands in band 3.
  /// </summary>
  float[] _slotCeiling = { 10.0f, 18.0f, 29.0f, 34.0f, 50.0f, 60.0f };
  StringBuilder _sb  = new StringBuilder();

  void Awake() {
    var size = _slotCeiling.Length + 1;
    _slotCounter = new int[size];
    _slotCounterTotal = new int[size];
    for (var i = 0; i < size; i++) {
      _slotCounter[i] = _slotCounterTotal[i] = 0;
    }
  }

  void Update() {
    _time += Time.deltaTime;
    var delta    = Mathf.FloorToInt(1.0f / Time.deltaTime);

    if (_min > delta) { _min = delta; }
    if (_max < delta) { _max = delta; }

    //find which slot we falls in
    int i;
    bool found = false;
    for (i = 0; i < _slotCeiling.Length; i++) {
      if (delta < _slotCeiling[i]) {
        _slotCounter[i]++;
        _slotCounterTotal[i]++;
        found = true;
        break;
      }
    }
    // The loop left i equal to the ceiling count, which is the index of that extra band.
    if (!found) {
      _slotCounter[i]++;
      _slotCounterTotal[i]++;
    }

    _sb.Length = 0;
    if (_showLighEstimate) { // used this text panel for lightestimateion debug as well
      _sb.AppendLightEstimate();
    }

    _sb.Append(" fps:");
    _sb.Append(delta);
    _sb.Append("(min:");
    _sb.Append(_min);
    _sb.Append("  max:");
    _sb.Append(_max);
    _sb.Append(")");
    _sb.Append("\n count: ");
    ConvertStats(_sb, _slotCounter);

    _sb.Append("\n total: ");
    ConvertStats(_sb, _slotCounterTotal);

    __text.text = _sb.ToString();

    if (_time >= _timeReset) {
      _min = delta;
      _max = delta;

      _time -= _timeReset;
      for (i = 0; i < _slotCounter.Length; i++) {
        _slotCounter[i] = 0;
      }
    }
  }

  void ConvertStats(StringBuilder sb, int[] counter) {
    int total = 0;
    for (int i = 0; i < counter.Length; i++) {
      total += counter[i];
    }
    for (int i = 0; i < counter.Length; i++) {
      // Each band's share is shown in floored tenths, with '*' for all frames; counts of 3 and 1
      // out of 4 print as 7 and 2.
      var d = Mathf.FloorToInt(10.0f * counter[i] / total);
      if (d == 10) {
        sb.Append('*');
      }
      else {
        sb.Append(d);
      }
      sb.Append(' ');
    }
  }
}
