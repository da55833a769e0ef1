/*
 * Base for wrappers around late-bound COM objects: a wrapper either creates its object from the
 * ProgID "server.class" or adopts an object it was given, and then reaches members by name through
 * Type.InvokeMember. The protected getters and setters take the member name from CallerMemberName,
 * so a derived property named X reads and writes the COM property X. Arguments that are themselves
 * wrappers are unwrapped to their inner COM object before a call. Property failures are swallowed
 * and come back as null or a typed sentinel, while CallMethod can be told to throw instead.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DRALAVIK.LICAD.COM.Interop.Classes
{
    public abstract class COMwrapper : IDisposable
    {
        #region static fields
        private readonly static System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
        #endregion

        #region private
        /// <summary>
        /// Name used by SetPropertyValue(object, ...) when the property name comes in as null.
        /// </summary>
        private const string sUnknown = "Unknown";

        // All internal
        protected object _COMobject = null;
        /// <summary>
        /// Null when the ProgID is not registered or a null object was adopted; every member access
        /// then yields null, because InvokeMember is reached through ?.
        /// </summary>
        protected Type _COMobject_Type = null;
        protected string _OleServer = null;
        protected string _ClassName = null;
        /// <summary>
        /// Filled by the first HasProperty call and kept for the wrapper's lifetime.
        /// </summary>
        private PropertyDescriptorCollection _properties = null;

        private bool disposed = false;
        #endregion

        #region constructors
        /// <summary>
        /// If no class is registered for the ProgID, type and object stay null and nothing is
        /// thrown.
        /// </summary>
        internal COMwrapper(string OleServer, string ClassName)
        {
            // speichern der OLE-Info
            _OleServer = OleServer;
            _ClassName = ClassName;

            // instanciate clientside OLE class
            _COMobject_Type = Type.GetTypeFromProgID(OleServer + "." + ClassName);
            if (_COMobject_Type != null)
            {
                _COMobject = Activator.CreateInstance(_COMobject_Type);
            }
        }
        /// <summary>
        /// Adopts an object already obtained from the server, such as a property value; a null
        /// object leaves the type null as well.
        /// </summary>
        internal COMwrapper(object COMobject)
        {
            // store
            _COMobject = COMobject;
            _COMobject_Type = _COMobject?.GetType();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Ordinal, case-sensitive match of the name against the TypeDescriptor properties; false
        /// when no object is wrapped.
        /// </summary>
        public bool HasProperty(string PropertyName)
        {
            if (_COMobject != null)
            {
                // ermitteln properties
                if (_properties == null) _properties = TypeDescriptor.GetProperties(_COMobject);
                foreach(PropertyDescriptor p in _properties)
                {
                    if (p.Name == PropertyName)
                    {
                        // found
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region protected common methods
        /// <summary>
        /// A null parameter array stays null, which InvokeMember treats as no arguments. With
        /// RaiseException false any failure returns null. With RaiseException true, a COMException
        /// carried as the inner exception of the reflection error is rethrown as a plain Exception
        /// with the COM message; any other error keeps its own message.
        /// </summary>
        protected object CallMethod([CallerMemberName] string MethodeName = "", object[] MethodParameters = null, bool RaiseException = false)
        {
            try
            {
                // Aufbereiten der Parameter, da diese selber COMobjects sein konnen
                var MethodParameters_ = MethodParameters?.Select(p =>
                {
                    var comWrapper = p as COMwrapper;

                    if (comWrapper != null)
                    {
                        return comWrapper._COMobject;
                    }
                    else
                    {
                        return p;
                    }
                }).ToArray();

                // call client
                var result = _COMobject_Type?.InvokeMember(MethodeName, BindingFlags.Public | BindingFlags.InvokeMethod, null, _COMobject, MethodParameters_);
                return result;
            }
            catch (Exception ex)
            {
                if (RaiseException)
                {
                    if (ex.InnerException!=null && ex.InnerException.GetType() == typeof(COMException))
                    {
                        throw new Exception(ex.InnerException.Message);
                    }
                    throw new Exception(ex.Message);
                }
                else
                {
                    // return
                    return null;
                }// if(RaiseException)
            }    
        }

        /// <summary>
        /// Any exception, and a wrapper without an object, gives null.
        /// </summary>
        protected object GetPropertyValue([CallerMemberName] string PropertyName = "")
        {
            try
            {
                var result = _COMobject_Type?.InvokeMember(PropertyName, System.Reflection.BindingFlags.GetProperty, null, _COMobject, null);
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }
        protected int GetIntPropertyValue([CallerMemberName] string PropertyName = "")
        {
            var result = GetPropertyValue(PropertyName);
            // int.MinValue stands for a null or failed read; Convert.ToInt32 sits outside any try,
            // so a value that cannot convert throws.
            return result == null ? int.MinValue : Convert.ToInt32(result);
        }
        protected double GetDoublePropertyValue([CallerMemberName] string PropertyName = "")
        {
            var result = GetPropertyValue(PropertyName);
            // NaN stands for a null or failed read.
            return result == null ? Double.NaN : Convert.ToDouble(result);
        }
        /// <summary>
        /// Returns 0 only when the property is absent; a failed read of a present property still
        /// gives NaN.
        /// </summary>
        protected double GetDoublePropertyValueOrDefault([CallerMemberName] string PropertyName = "")
        {
            return HasProperty(PropertyName) ? GetDoublePropertyValue(PropertyName) : 0;
        }
        protected bool GetBoolPropertyValueOrDefault([CallerMemberName] string PropertyName = "")
        {
            return HasProperty(PropertyName) && GetBoolPropertyValue(PropertyName);
        }
        protected int GetIntPropertyValueOrDefault([CallerMemberName] string PropertyName = "")
        {
            return HasProperty(PropertyName) ? GetIntPropertyValue(PropertyName) : 0;
        }

        /// <summary>
        /// Null on failure; a non-string value throws InvalidCastException at the cast.
        /// </summary>
        protected string GetStringPropertyValue([CallerMemberName] string PropertyName = "")
        {
            var result = GetPropertyValue(PropertyName);
            return (string)result;
        }
        protected bool GetBoolPropertyValue([CallerMemberName] string PropertyName = "")
        {
            var result = GetPropertyValue(PropertyName);
            return result == null ? false : Convert.ToBoolean(result);
        }
        /// <summary>
        /// Index goes as the single argument of the property get; PropertyName "Item" with Index 2
        /// reads Item(2).
        /// </summary>
        protected object GetPropertyValue(int Index, [CallerMemberName] string PropertyName = "")
        {
            try
            {
                var result = _COMobject_Type?.InvokeMember(PropertyName, System.Reflection.BindingFlags.GetProperty, null, _COMobject, new object[] { Index });
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }
        protected double GetDoublePropertyValue(int Index, [CallerMemberName] string PropertyName = "")
        {
            var result = GetPropertyValue(Index, PropertyName);
            return result == null ? Double.NaN : Convert.ToDouble(result);
        }

        /// <summary>
        /// Every exception is swallowed, so a failed write returns normally.
        /// </summary>
        protected void SetPropertyValue(object value, [CallerMemberName] string PropertyName = "")
        {
            try
            {
                var wrapper = value as COMwrapper;
                if (wrapper != null)
                {
                    _COMobject_Type?.InvokeMember(PropertyName ?? sUnknown, System.Reflection.BindingFlags.SetProperty, null, _COMobject, new object[] { wrapper._COMobject });
                }
                else
                {
                    _COMobject_Type?.InvokeMember(PropertyName ?? sUnknown, System.Reflection.BindingFlags.SetProperty, null, _COMobject, new object[] { value });
                }
            }
            catch (Exception)
            {
            }    
        }
        /// <summary>
        /// Arguments go as Index, then value; the value is passed unchanged, and exceptions are
        /// swallowed.
        /// </summary>
        protected void SetPropertyValue(int Index, object value, [CallerMemberName] string PropertyName = "")
        {
            try
            {
                _COMobject_Type?.InvokeMember(PropertyName, System.Reflection.BindingFlags.SetProperty, null, _COMobject, new object[] { Index, value });
            }
            catch (Exception)
            {
            }    
        }
        #endregion

        #region IDisposable pattern


        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Only the references held here are dropped; after that every read gives null or its
            // sentinel. The finalizer path only sets the flag.
            if (!disposed)
            {
                if (disposing)
                {
                    _COMobject_Type = null;
                    _COMobject = null;
                }

                disposed = true;
            }
        }

        // Use C# destructor syntax for finalization code.
        ~COMwrapper()
        {
            // Simply call Dispose(false).
            Dispose(false);
        }
        #endregion
    }

}
