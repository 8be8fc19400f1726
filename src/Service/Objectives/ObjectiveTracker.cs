/*
 * Wraps one objective definition with its evaluation state. Update re-runs IsMet, stores the
 * result, sets HasEverBeenMet once any check succeeds without ever clearing it, and then calls the
 * single change listener. The listener is NonSerialized, so after deserialization it stays empty
 * until SetChangeListener is called again.
 */
using System;

namespace Assets.Scripts.Service.Objectives
{
  [Serializable]
  public class ObjectiveTracker
  {
    public delegate void OnObjectiveChanged();

    private ObjectiveDefinition mTuning;
    private bool mHasEverBeenMet;
    private bool mIsCurrentlyMet;

    [NonSerialized]
    private OnObjectiveChanged mChangeListener;

    public ObjectiveTracker(ObjectiveDefinition tuning)
    {
      mTuning = tuning;
    }

    public ObjectiveDefinition Tuning
    {
      get { return mTuning; }
    }

    public bool HasEverBeenMet
    {
      get { return mHasEverBeenMet; }
    }

    public bool CurrentlyMet
    {
      get { return mIsCurrentlyMet; }
    }

    public void Update()
    {
      mIsCurrentlyMet = mTuning.IsMet();

      if (!mHasEverBeenMet)
      {
        mHasEverBeenMet = mIsCurrentlyMet;
      }

      if (mChangeListener != null)
      {
        mChangeListener();
      }
    }

    public void SetChangeListener(OnObjectiveChanged listener)
    {
      mChangeListener = listener;
    }
  }
}
