using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Helpers
{
    /// <summary>
    /// The one tooltip of the UI canvas: a child TextMeshProUGUI (tooltips use TMP tags such as
    /// &lt;br&gt;) that is shown at a screen position. Each Show gets a new id, so a late Hide
    /// from an older owner leaves the newer tooltip up.
    /// </summary>
    public class TooltipDrawer : MonoBehaviour
    {
        private TextMeshProUGUI mText;
        private int mLastId;
        /// <summary>
        /// 0 while nothing is shown; callers also use 0 for "no tooltip".
        /// </summary>
        private int mShownId;

        private void Awake()
        {
            mText = GetComponentInChildren<TextMeshProUGUI>(true);
            mText.gameObject.SetActive(false);
        }

        public int Show(string text, Vector3 position)
        {
            mShownId = ++mLastId;
            mText.text = text;
            mText.transform.position = position;
            mText.gameObject.SetActive(true);
            return mShownId;
        }

        public void Hide(int id)
        {
            if (id != 0 && id == mShownId)
            {
                mShownId = 0;
                mText.gameObject.SetActive(false);
            }
        }
    }
}
