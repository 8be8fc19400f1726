using System;

namespace Assets.Scripts.HelperClasses
{
    /// <summary>
    /// Deferring Reset Exception is raised when someone requests a defer, but, the owner of the defer has reset during this frame.
    /// Hence, we don't want to continue processing (the object will just be shortly destroyed and everything will be nulled out).
    /// Catch it the defer processing code, so that we can avoid having the engine handle the error.
    /// </summary>
    public class ResetException : Exception
    {
        public string Reason;
        private long mResetedObjectId;

        /// <summary>
        /// The base message is not set; the detail is carried in Reason and the id.
        /// </summary>
        public ResetException(long id, string reason)
        {
            mResetedObjectId = id;
            this.Reason = reason;
        }

        /// <summary>
        /// Gets the reseted object id.
        /// </summary>
        /// <value>The reseted object identifier.</value>
        public long ResetedObjectId
        {
            get
            {
                return mResetedObjectId;
            }
        }
    }

}
