// Stand-in for the I2 localization library's Localize component: shows the translation of its term
// (field mTerm, set by the scene) on the Text of its GameObject, when enabled and on language change.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string mTerm;

        public string Term
        {
            get { return mTerm; }
        }

        /// <summary>
        /// The second term (a font term in scenes) is not used; null leaves a term unchanged.
        /// </summary>
        public void SetTerm(string primary, string secondary)
        {
            if (primary != null)
            {
                mTerm = primary;
            }
            OnLocalize();
        }

        private void OnEnable()
        {
            OnLocalize();
        }

        internal void OnLocalize()
        {
            Text text = GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(mTerm))
            {
                text.text = LocalizationManager.GetTermTranslation(mTerm, true);
            }
        }
    }
}
