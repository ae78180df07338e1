/*
 * Copies every Unity log message and its stack trace into a UI text. It subscribes in Start and
 * unsubscribes in OnDestroy, so the handler does not outlive the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugTest : MonoBehaviour
{
  public Text log;
  private void Start()
  {
    Application.logMessageReceived += CaptureLog;
    log.text = string.Empty;
  }

  private void OnDestroy()
  {
    Application.logMessageReceived -= CaptureLog;
  }

  void CaptureLog(string condition, string stacktrace, LogType type)
  {
    log.text += condition + "\n";
    log.text += stacktrace + "\n";
  }
}
