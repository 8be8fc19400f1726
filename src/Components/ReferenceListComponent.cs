/*
 * Tracks which other objects currently reference this object, grouped by reference type, so
 * routing and reservation users can tell whether they may claim it. TryReserve applies the
 * CanReserve rules for the requested type and then appends the referer. Callers remove themselves
 * through RemoveFromReferenceList or RemoveFromAllReferenceLists. On destroy or Reset, each
 * referer whose object still exists is notified through OnRefDestroyed.
 */
using Assets.Scripts.Service;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    public class ReferenceListComponent : MonoBehaviour
    {
        /// <summary>
        /// GetRepresentativeObject returns the game object compared in every reservation rule.
        /// OnRefDestroyed receives this object's instance id.
        /// </summary>
        public interface IReferer
        {
            void OnRefDestroyed( ReferenceType refType, int instanceId );
            GameObject GetRepresentativeObject();
            string GetDebugInfo();
        }

        public enum ReferenceType
        {
            NONE,

            ROUTING_SINGLE,
            RESERVED_SINGLE,
            ROUTING_MULTIPLE,
            RESERVE_MULTIPLE,

            GENERIC,
        }

        /// <summary>
        /// A list is created the first time its type is used. A referer may appear more than once,
        /// since TryReserve does not check for duplicates.
        /// </summary>
        private Dictionary<ReferenceType, List<IReferer>> mReferences = new Dictionary<ReferenceType, List<IReferer>>();
        private static bool sShouldLog = false;

        /// <summary>
        /// NONE and null referers are refused, and an object may not reserve itself. forceReserve
        /// skips CanReserve, so the referer is added even when conflicting holders exist.
        /// </summary>
        public bool TryReserve( ReferenceType refType, IReferer referer, bool forceReserve )
        {
            if(refType == ReferenceType.NONE)
            {
                return false;
            }

            if( referer == null )
            {
                Debug.LogError( "Attempting to reserve " + gameObject.name + " with a null referer" );
                return false;
            }

            GameObject reserver = referer.GetRepresentativeObject();
            if( reserver == gameObject )
            {
                return false;
            }

            if( !forceReserve && !CanReserve( refType, reserver ) )
            {
                return false;
            }

            List<IReferer> referalList;
            if( !mReferences.TryGetValue( refType, out referalList ) )
            {
                referalList = new List<IReferer>();
                mReferences[refType] = referalList;
            }

            Log( "Adding " + reserver + " to " + gameObject + "'s reserve list: " + refType );
            referalList.Add( referer );
            return true;
        }

        private bool ListEmptyOrOnlyContains( ReferenceType refType, GameObject contains )
        {
            List<IReferer> refs;
            if( mReferences.TryGetValue( refType, out refs ) )
            {
                foreach( IReferer referer in refs )
                {
                    GameObject referee = referer.GetRepresentativeObject();
                    // Referers whose object is null, such as destroyed Unity objects, are ignored,
                    // so stale entries do not block a reservation.
                    if( referee != null && referee != contains )
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void Log( string str )
        {
            if( sShouldLog )
            {
                Debug.Log( str );
            }
        }

        /// <summary>
        /// Can the given game object reserve this one?
        /// </summary>
        /// <param name="reserver">The object that intends to reserve</param>
        /// <returns>True if we have no reservation, or if the reserver already has some reservation</returns>
        public bool CanReserve( ReferenceType refType, GameObject reserver )
        {
            // Example: if A holds ROUTING_MULTIPLE, B's ROUTING_SINGLE request fails because that
            // list holds A. B's ROUTING_MULTIPLE request passes, since that list is not checked.
            // GENERIC and NONE fall through and return true.
            switch( refType )
            {
                case ReferenceType.ROUTING_SINGLE:
                    // This is ok if the only references are by the reserver itself
                    foreach( ReferenceType refType2 in mReferences.Keys )
                    {
                        if( refType2 != ReferenceType.NONE )
                        {
                            if( !ListEmptyOrOnlyContains( refType2, reserver ) )
                            {
                                return false;
                            }
                        }
                    }

                    break;
                case ReferenceType.RESERVED_SINGLE:
                    // This is ok if the only references are RESERVED_SINGLE or RESERVED_MULTIPLE by reserver
                    if( !ListEmptyOrOnlyContains( ReferenceType.RESERVED_SINGLE, reserver ) )
                    {
                        return false;
                    }

                    if( !ListEmptyOrOnlyContains( ReferenceType.RESERVE_MULTIPLE, reserver ) )
                    {
                        return false;
                    }

                    break;
                case ReferenceType.ROUTING_MULTIPLE:
                    // This is ok if the only references are ROUTING_SINGLE or RESERVED_SINGLE by reserver
                    if( !ListEmptyOrOnlyContains( ReferenceType.ROUTING_SINGLE, reserver ) )
                    {
                        return false;
                    }

                    if( !ListEmptyOrOnlyContains( ReferenceType.RESERVED_SINGLE, reserver ) )
                    {
                        return false;
                    }
                    break;
                case ReferenceType.RESERVE_MULTIPLE:
                    // This is ok if the only RESERVE_SINGLE is by reserver
                    if( !ListEmptyOrOnlyContains( ReferenceType.RESERVED_SINGLE, reserver ) )
                    {
                        return false;
                    }

                    break;
            }

            return true;
        }

        public void RemoveFromReferenceList( ReferenceType refType, IReferer referer )
        {
            List<IReferer> refList;
            if( mReferences.TryGetValue( refType, out refList ) )
            {
                // List.Remove drops only the first match, so a referer added twice needs two
                // calls.
                if( refList.Remove( referer ) )
                {
                    Log( "Removing " + referer.GetRepresentativeObject() + " from " + gameObject + "'s " + refType + " ref list" );
                }
            }
        }

        public void RemoveFromAllReferenceLists( GameObject obj )
        {
            foreach( List<IReferer> refList in mReferences.Values )
            {
                // Also prunes entries whose object is already null, whatever obj is.
                refList.RemoveAll( x => ( x.GetRepresentativeObject() == null || x.GetRepresentativeObject() == obj ) );
            }
            Log( "Removing " + obj + " from " + gameObject + "'s references" );
        }

        private void OnDestroy()
        {
            Log( "On destroy called for " + gameObject );
            // Notifies referers only; the lists themselves are not cleared.
            Reset();
        }

        public void Reset()
        {
            // Keys and each list are copied because OnRefDestroyed handlers may remove themselves
            // from these lists, which would break a foreach over the live collections.
            List<ReferenceType> refTypes = new List<ReferenceType>( mReferences.Keys );
            foreach( ReferenceType refType in refTypes )
            {
                List<IReferer> refs = new List<IReferer>( mReferences[refType] );
                foreach( IReferer reff in refs )
                {
                    if( reff.GetRepresentativeObject() != null )
                    {
                        reff.OnRefDestroyed( refType, gameObject.GetInstanceID() );
                    }
                }
            }
        }
    }

}
