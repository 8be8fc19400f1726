/*
 * Spawns the headline prefab under this object at zero local offset in Awake and keeps handles to
 * its attention and selection-display components. Every frame it calls UpdateHeadline on each
 * HeadlineComponent on the prefab's root, which billboards the visible ones and runs their
 * OnUpdate.
 */
using Assets.Scripts.Components.Headlines;
using UnityEngine;

namespace Assets.Scripts.Components.Headlines
{
    public class HeadlineManagerComponent : MonoBehaviour
    {
        public GameObject HeadlinePrefab;

        private GameObject mHeadlineInstance;

        public GameObject HeadlineInstance { get { return mHeadlineInstance; } }

        private AttentionComponent mAttention;

        public AttentionComponent Attention { get { return mAttention; } }

        private SelectionDisplayComponent mSelection;

        public SelectionDisplayComponent SelectionDisplay { get { return mSelection; } }

        private HeadlineComponent[] mHeadlineComponents;

        void Awake()
        {
            // Headline components such as SelectionDisplayComponent read transform.parent as the
            // object they represent, which works because the instance is parented here.
            mHeadlineInstance = Instantiate(HeadlinePrefab, transform);
            mHeadlineInstance.transform.localPosition = Vector3.zero;
            mAttention = mHeadlineInstance.GetComponent<AttentionComponent>();
            mSelection = mHeadlineInstance.GetComponent<SelectionDisplayComponent>();
            // Collected once, from the root object only; headline components added later or placed
            // on child objects are never updated.
            mHeadlineComponents = mHeadlineInstance.GetComponents<HeadlineComponent>();
        }

        // Update is called once per frame
        void Update()
        {
            if (mHeadlineComponents != null)
            {
                for (int i = 0; i < mHeadlineComponents.Length; i++)
                {
                    mHeadlineComponents[i].UpdateHeadline();
                }
            }

        }
    }
}
