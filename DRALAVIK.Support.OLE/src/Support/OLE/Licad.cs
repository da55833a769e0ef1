/*
 * Front end to the LICAD OLE server. The server name is derived from the catalog. For each request
 * a new OLE application object is created and given the project info. Run turns its generated
 * support into a Support object and raises NewSupport. Delete removes a support and GetProjectInfo
 * reads the project settings back. Failures go out through the Log, Hint and Exception events. COM
 * errors are wrapped by COMExceptionErrorHandler, and other exceptions are rethrown after
 * Exception fires, so handlers must be attached before Build, Delete or GetProjectInfo.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using DRALAVIK.Support.Interface;
using DRALAVIK.Support.OLE.Project;

namespace DRALAVIK.Support.OLE
{
	public class Licad: IFactory
	{
		[Obsolete("event ConfigNoOutOfRange will never be fired and removed in the future")]
		public event EventConfigNoOutOfRange? ConfigNoOutOfRange;
		public enum Align { Horizontal, Vertical };
		public event Interface.EventHint? Hint;
		public event Interface.EventLog? Log;
		public event Interface.EventException? Exception;
		public event Interface.EventSupport? NewSupport;
		public delegate void EventConfigNoOutOfRange(int configNo, Align alignment);
		/// <summary>
		/// When set, Run adds missing nuts to each generated support before PostFix is applied.
		/// </summary>
		private bool AddMissingNuts { get; set; }
		/// <summary>
		/// Only the InputParameters constructor sets this, so a Licad built from a catalog string
		/// passes null to Run when Build is called.
		/// </summary>
		private readonly InputParameters? input = null;
		private readonly string? catalog = string.Empty;
		private readonly string? LicadVersion = string.Empty;
		private readonly IProjectInfo? projectInfo = null;
		/// <summary>
		/// Takes the catalog and project info from input, so the server name is derived from
		/// input.Catalog.
		/// </summary>
		public Licad(InputParameters input, string? LicadVersion, bool addMissingNuts = false)
		{
			this.input = input;
			this.LicadVersion = LicadVersion;
			catalog = input.Catalog;
			projectInfo = input.ProjectInfo;
			this.AddMissingNuts = addMissingNuts;
		}
		public Licad(string? catalog, IProjectInfo? projectInfo = null, bool addMissingNuts = false)
		{
			this.catalog = catalog;
			this.projectInfo = projectInfo;
			this.AddMissingNuts = addMissingNuts;
		}
		/// <summary>
		/// Uses the input given to the constructor; the result arrives only through the NewSupport
		/// event, not as a return value.
		/// </summary>
		public void Build()
		{
			Run(input);
		}

		[DllImport("user32.dll")]
		static extern bool IsIconic(IntPtr hWnd);

		const int SW_RESTORE = 9;

		[DllImport("user32.dll")]
		static extern long SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// Restores the window if it is minimised, then brings it to the front. Returns false for a
		/// zero handle or when a call throws.
		/// </summary>
		static bool ShowPreviousInstance(IntPtr handle)
		{
			if (handle.ToInt32() != IntPtr.Zero.ToInt32())
			{
				try
				{
					if (Licad.IsIconic(handle))
					{
						ShowWindow(handle, Licad.SW_RESTORE);
					}
					SetForegroundWindow(handle);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// A null type means the ProgID could not be resolved. The method then logs which LICAD
		/// version is missing and returns false, with no exception. Any exception, including one
		/// thrown by a Log handler, is reported and rethrown.
		/// </summary>
		internal bool TypeExists(Type? type)
		{
			try
			{
				if (type == null)
				{
					string strLog;
					try
					{
						strLog = DRALAVIK.LICAD.Versions.Licad(DRALAVIK.LICAD.Versions.OleServExt4Catalog(catalog)) + " isn't installed!";
					}
					catch
					{
						// Reached when the catalog cannot be mapped to a server extension, so no
						// version name is available.
						strLog = "Unknown catalog version: \"" + catalog + "\"): LICAD version can't be identified!";
					}

					Log?.Invoke(strLog);
					return false;
				}
				else
				{
					return true;
				}
			}
			catch (Exception e)
			{
				Exception?.Invoke(e);
				Hint?.Invoke(Interface.Hint.Error);
				throw;
			}
		}

		public static bool Is64BitProcess => Environment.Is64BitProcess;

		/// <summary>
		/// Always throws. The COM exception becomes the inner exception of one whose message names
		/// the installed LICAD version, so callers' catch blocks never continue after this call.
		/// </summary>
		internal void COMExceptionErrorHandler(System.Runtime.InteropServices.COMException e)
		{
			StringBuilder sb = new();
			sb.Append(DRALAVIK.LICAD.Versions.Licad(DRALAVIK.LICAD.Versions.OleServExt4Catalog(catalog)));
			sb.AppendLine(" is installed, but object can't be created");
			Exception lsgException = new Exception(sb.ToString(), e);
			Exception?.Invoke(lsgException);
			throw (lsgException);
		}

		/// <summary>
		/// Resolved on first read and cached; catalog is readonly, so the cached name cannot go
		/// stale.
		/// </summary>
		private string LicadOleServerName
		{
			get
			{
				if (string.IsNullOrEmpty(_LicadOleServerName))
				{
					_LicadOleServerName = DRALAVIK.LICAD.Versions.OleServerName(DRALAVIK.LICAD.Versions.OleServExt4Catalog(catalog));
				}
				return _LicadOleServerName;
			}
		}

		/// <summary>
		/// Check , if a server is available in the actual Windows system
		/// </summary>
		/// <param name="sCatalog">catalog for example HL57</param>
		/// <returns>TRUE if server exists  </returns>
		public static bool IsInstalled(string sCatalog)
		{
			try
			{
				string sServerName = DRALAVIK.LICAD.Versions.OleServerName(DRALAVIK.LICAD.Versions.OleServExt4Catalog(sCatalog));
				// The COM ProgID is the server name plus ".Application"; GetTypeFromProgID returns
				// null when that ProgID is not registered.
				string sProgID = sServerName + ".Application";

				Type? licadType = Type.GetTypeFromProgID(sProgID);
				return (licadType != null);
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// uses <see cref="DRALAVIK.LICAD.COM.Interop.Classes.OleLicad"></see>
		/// </summary>
		/// <param name="input"></param>
		internal void Run(InputParameters? input)
		{
			string strMethod = System.Reflection.MethodBase.GetCurrentMethod()?.Name ?? "Run";
			string strClass = System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType?.FullName ?? "";
			Log?.Invoke(strClass + "." + strMethod + " started");

			// If the server is missing, only an error hint is raised: no exception is thrown and
			// NewSupport does not fire.
			if (!DRALAVIK.LICAD.COM.Interop.Classes.OleLicad.IsLicadInstalled(LicadOleServerName))
			{
				Hint?.Invoke(Interface.Hint.Error);
			}
			else
			{
				try
				{
					DRALAVIK.LICAD.COM.Interop.Interfaces.IOleSupport? oleSupport = null;
					DRALAVIK.LICAD.COM.Interop.Interfaces.IOleLicad oleLicad = DRALAVIK.LICAD.COM.Interop.Classes.OleLicad.CreateInstance(LicadOleServerName);
					// Project info must be set before GenerateSupport so the support is built in
					// the right project.
					oleLicad.ProjectInfo = projectInfo;
					try
					{
						oleSupport = oleLicad.GenerateSupport(input);
					}
					catch (System.Exception)
					{
						// LICAD may hide error messages occured within its own code or error occured inside
						// the server. However you can try to call the methods singe step by step
						throw;
					}
					// A null result ends the run silently, without an event.
					if (oleSupport != null)
					{
						Support support = new Support(catalog, LicadVersion, oleLicad?.Version, oleSupport);
						// Nuts are added before PostFix so that PostFix also sees the added parts.
						if (AddMissingNuts)
						{
							support.AddMissingNuts();
						}
						support.PostFix();
						NewSupport?.Invoke(support);
					}
				}
				catch (System.Runtime.InteropServices.COMException COMex)
				{
					COMExceptionErrorHandler(COMex);
				}
				catch (System.Exception E)
				{
					Exception?.Invoke(E);
					throw;
				}
			}
		}

		/// <summary>
		/// Uses a new server instance with the current project info; LicadDrwNo defaults to an
		/// empty string and is passed to DeleteSupport as is.
		/// </summary>
		public void Delete(string HangerMarkNo, string LicadDrwNo = "")
		{
			try
			{
				DRALAVIK.LICAD.COM.Interop.Interfaces.IOleLicad oleLicad = DRALAVIK.LICAD.COM.Interop.Classes.OleLicad.CreateInstance(LicadOleServerName);
				oleLicad.ProjectInfo = projectInfo;
				oleLicad.DeleteSupport(HangerMarkNo, LicadDrwNo);
			}
			catch (System.Runtime.InteropServices.COMException COMex)
			{
				COMExceptionErrorHandler(COMex);
			}
			catch (System.Exception E)
			{
				Exception?.Invoke(E);
				throw;
			}
		}

		private string _LicadOleServerName = string.Empty;

		/// <summary>
		/// uses <see cref="DRALAVIK.LICAD.COM.Interop.Classes.OleLicad"></see>
		/// </summary>
		public IProjectInfo? GetProjectInfo()
		{
			try
			{
				DRALAVIK.LICAD.COM.Interop.Interfaces.IOleLicad oleLicad = DRALAVIK.LICAD.COM.Interop.Classes.OleLicad.CreateInstance(LicadOleServerName);
				DRALAVIK.LICAD.COM.Interop.Interfaces.IBaseOleProjectInfo? oleProjectInfo = oleLicad?.GetProjectInfo();
				// Remote info maps Database to Name, local info maps Directory to Name; a null
				// ProjectID becomes 0, and any other info type gives null.
				if (oleProjectInfo is DRALAVIK.LICAD.COM.Interop.Interfaces.IRemoteOleProjectInfo oleRemProjectInfo)
				{
					return new RemoteProjectInfo() { Name = oleRemProjectInfo.Database, ProjectID = oleRemProjectInfo.ProjectID ?? 0, Host = oleRemProjectInfo.Host, Port = oleRemProjectInfo.Port };
				}
				else
					if (oleProjectInfo is DRALAVIK.LICAD.COM.Interop.Interfaces.ILocalOleProjectInfo localProjectInfo)
				{
					return new LocalProjectInfo() { Name = localProjectInfo.Directory, ProjectID = localProjectInfo.ProjectID ?? 0 };
				}
				else
				{
					return null;
				}
			}
			catch (COMException comEx)
			{
				COMExceptionErrorHandler(comEx);
			}
			catch (Exception e)
			{
				Exception?.Invoke(e);
				throw;
			}
			return null;
		}
	}
}
