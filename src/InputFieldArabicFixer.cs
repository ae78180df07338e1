/*
 * When editing ends, logs the entered text beside the result of LocalizationHelper.TryFixArabic.
 * The field's own text is not changed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class InputFieldArabicFixer : MonoBehaviour
{
  InputField field;

  void Start()
  {
    field = GetComponent<InputField>();
    field.onEndEdit.AddListener(OnEndEdit);
  }

  void OnEndEdit(string text)
  {
    Debug.LogFormat("Received {0} changing to {1}", text, LocalizationHelper.TryFixArabic(text));
  }
}
