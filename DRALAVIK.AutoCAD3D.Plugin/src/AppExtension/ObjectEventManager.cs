/*
 * Collects, while active, the erased objects of one AutoCAD database whose extended data marks
 * them as catalog supports. Each erase notification is scanned for an ASCII string entry
 * "LICAD_OLE" and for the ASCII string that follows a "Hangermark" entry. When both are found, the
 * object's id and that following string are appended to a list. The list is exposed through
 * SelectedSupports; the owner reads it once the erase is over and then calls DisableEventHandling.
 * Unerase notifications are only logged and remove nothing from the list.
 */
namespace DRALAVIK.AutoCAD3D.Plugin.AppExtension
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Autodesk.AutoCAD.DatabaseServices;

    public class ObjectEventManager
    {
        #region Instance Fields

        /// <summary>
        /// Set once by the constructor; ObjectErased of this database is the only event subscribed.
        /// </summary>
        private Database _db;
        /// <summary>
        /// Set before the subscription is attempted, so if subscribing throws, the flag still reads
        /// true and EnableEventHandling will not try again.
        /// </summary>
        private bool _HandlersActive = false;
        /// <summary>
        /// Entries are only ever appended. An object erased, unerased and erased again while the
        /// manager is active is added once for each erase.
        /// </summary>
        readonly List<KeyValuePair<ObjectId, string>> _oids = new List<KeyValuePair<ObjectId, string>>();

        #endregion

        #region Constructors

        ///========================================================================================
        /// <summary>
        ///     Konstruktor
        /// </summary>
        ///========================================================================================
        public ObjectEventManager( Database dbToUse )
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );
            _db = dbToUse;
            // Subscribes immediately, so constructing the manager is enough to start collecting.
            EnableEventHandling();
        }

        #endregion

        #region Properties

        ///========================================================================================
        /// <summary>
        ///     Property SelectedSupports
        /// </summary>
        ///========================================================================================
        public List<KeyValuePair<ObjectId, string>> SelectedSupports
        {
            get
            {
                // Returns the live list itself, so a caller holding it sees later additions and
                // keeps the entries after this manager is dropped.
                return (_oids);
            }
        }

        #endregion

        #region EventHandlers

        ///====================================================================================
        /// <summary>
        ///     Aktiviert die EventHandler
        /// </summary>
        ///====================================================================================
        public void EnableEventHandling()
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );

            if(!_HandlersActive)
            {
                _HandlersActive = true;

                try
                {
                    _db.ObjectErased += ObjectErasedEventHandler;
                }
                catch (System.Exception ex)
                {
                    GlobalFunctions.LogAndPrint( ex );
                }
            }
        }

        ///====================================================================================
        /// <summary>
        ///     Deaktiviert die EventHandler
        /// </summary>
        ///====================================================================================
        public void DisableEventHandling()
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );

            if(_HandlersActive)
            {
                _HandlersActive = false;

                try
                {
                    _db.ObjectErased -= ObjectErasedEventHandler;
                }
                catch (System.Exception ex)
                {
                    GlobalFunctions.LogAndPrint( ex );
                }
            }
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Handles both erase and unerase notifications and records only objects that carry both
        /// markers in their XData.
        /// </summary>
        private void ObjectErasedEventHandler( object sender, ObjectErasedEventArgs e )
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );

            // Erased is false when an erase is undone; that path only logs and leaves any earlier
            // record in the list.
            if(e.Erased)
            {
                GlobalFunctions.LogAndPrint( e.DBObject.GetRXClass().ToString() + " is being erased" );
                ResultBuffer rb = null;

                try
                {
                    rb = e.DBObject.XData;
                    if(rb != null)
                    {
                        ObjectId oid = ObjectId.Null;
                        string OID = "";
                        int iMarkerLICAD = -1;//Stelle in den XData, die markiert, dass ein Bauteil aus unserem Katalog stammt

                        try
                        {
                            if(rb != null)
                            {
                                // iMarkerHM stays -1 until a "Hangermark" ASCII string is seen.
                                // While it is -1, the value test below also matches index 0, so an
                                // ASCII string as the very first entry ends the scan with no
                                // record. By the DXF rules, XData begins with the application name
                                // under a different type code.
                                int iMarkerHM = -1;
                                int iCounter = -1;
                                foreach (TypedValue tv in rb.AsArray())
                                {
                                    iCounter++;

                                    if(iMarkerHM == -1 && tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString && tv.Value.ToString().Equals( "Hangermark" ))
                                    {
                                        iMarkerHM = iCounter;
                                    }
                                    // The entry immediately after the marker must itself be an
                                    // ASCII string; otherwise the scan continues and no identifier
                                    // is taken.
                                    if(iMarkerHM + 1 == iCounter && tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                                    {
                                        oid = e.DBObject.ObjectId;
                                        OID = tv.Value.ToString();
                                        // Because the scan stops here, a "LICAD_OLE" entry placed
                                        // after the identifier is never seen. Example: entries
                                        // [app name, "LICAD_OLE", "Hangermark", "H1"] set the
                                        // markers at indices 1 and 2, take "H1" at index 3, and
                                        // record (object id, "H1"). With [app name, "Hangermark",
                                        // "H1", "LICAD_OLE"] the loop stops at index 2 and nothing
                                        // is recorded.
                                        break;
                                    }

                                    if(iMarkerLICAD == -1 && tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString && tv.Value.ToString().Equals( "LICAD_OLE" ))
                                    {
                                        iMarkerLICAD = iCounter;
                                    }
                                }
                                // Both conditions are required: an identifier without the catalog
                                // marker, or a marker without an identifier, adds nothing.
                                if(iMarkerLICAD != -1 && !String.IsNullOrEmpty( OID ))
                                {
                                    _oids.Add( new KeyValuePair<ObjectId, string>( oid, OID ) );
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Errors while parsing are shown to the user, while errors from
                            // reading XData are only logged by the outer catch.
                            GlobalFunctions.ShowExceptionMessage( ex );
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    GlobalFunctions.LogAndPrint( ex );
                }
            }
            else
            {
                GlobalFunctions.LogAndPrint( e.DBObject.GetRXClass().ToString() + " is being unerased !!!" );
            }
        }

        #endregion
    }
}
