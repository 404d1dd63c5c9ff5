/*
 * Runs a named device command, defined in DeviceCommands.xml, for each device in a comma-separated
 * request list. DoIt finds the command element and hands each device to one of two methods.
 * DoCommandAtServer starts a process on this machine. DoCommandAtClient either writes a runCommand
 * script or starts a job from a template. Per-device failures and job-started notes both go into
 * _error, so the page ends in one of two ways: it redirects to onDone when _error stayed empty, or
 * it shows the collected text with a close link.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.ServiceProcess;

using System.Text.RegularExpressions;

using Microsoft.Ads;

namespace Microsoft.AdsWeb
{
	/// <summary>
	/// Summary description for RunDeviceExternalCommand.
	/// </summary>
	public class RunDeviceExternalCommand : System.Web.UI.Page
	{
		protected Microsoft.AdsWeb.Controls.Header Header1;
		private string _error = "";
		/// <summary>
		/// Set by DoCommandAtClient to the device whose variables fill in the current command.
		/// </summary>
		private Device	currentDevice;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		public void DoIt()
		{
			string commandName = Request["command"];
			string devicesString = Request["devices"];

			XmlElement xmlCommand = null;


			XmlDocument xmlDoc = new XmlDocument();
			// The file is resolved relative to the requested page's folder, and commandName picks
			// the command element whose name attribute matches.
			xmlDoc.Load( Request.MapPath("DeviceCommands.xml")  );
			xmlCommand = (XmlElement)xmlDoc.SelectSingleNode( string.Format("//deviceCommands/command[@name='{0}']", commandName) );

			if( xmlCommand == null )
			{
				throw( new Exception( "Invalid external device command " + commandName )  );
			}

			// onDone is this site's page to go back to.
			if( !Utils.IsLocalUrl(Request["onDone"]) )
			{
				throw( new Exception( "Invalid page to go back to" ) );
			}

			// Each name is handled on its own: an exception for one device is added to _error and
			// the loop moves on, so the other devices still run.
			foreach( string deviceName in devicesString.Split(',') )
			{
				try
				{
					if( xmlCommand.GetAttribute("runat") == "server" )
					{
						DoCommandAtServer( xmlCommand, deviceName );
					}
					else 
					{
						DoCommandAtClient( xmlCommand, deviceName );
					}
				}
				catch( System.Exception e )
				{
					_error += e.Message + "<BR>";
				}

			}
			

			string doneUrl = Request["onDone"];
			if( _error == ""  )
			{
				Response.Write("<script>location.replace('" + HttpUtility.JavaScriptStringEncode(doneUrl) + "');</script>"  );
			}
			else
			{
				// Single quotes are escaped and CRLF pairs dropped so the text fits inside the
				// single-quoted script string.
				Response.Write("<script>showError('" + _error.Replace("'", "\\'").Replace("\r\n", "") + "');</script>");
				Response.Write("<div align=center><a href=\"" + HttpUtility.HtmlAttributeEncode(doneUrl) + "\"><img src='images/button_close.gif' border=0></a></div>");
			}
		}

		public void DoCommandAtClient( XmlElement xml, string deviceName )
		{
			// A command attribute wins over jobTemplate; an element with neither does nothing for
			// the device.
			string command = xml.GetAttribute("command");
			if( command != "" )
			{
				currentDevice = Device.GetDevice(deviceName);
				// Each $...$ token is handed to the device's MatchDeviceVariable and replaced by
				// what it returns; in "ping $Device.Name$" the match is "$Device.Name$". Inside a
				// token \$ is allowed, but a bare (, ) or \ stops the match.
				command = Regex.Replace(command, @"\$((\\\$)|[^\$(\\\$)])+\$", new MatchEvaluator(currentDevice.MatchDeviceVariable));
				Response.Write("<script>" + string.Format("runCommand('{0}');",HttpUtility.JavaScriptStringEncode(command)) + "</script>");
				return;
			}

			string jobTemplateName = xml.GetAttribute("jobTemplate");
			if( jobTemplateName != "" )
			{
				JobTemplate jobTemplate =  JobTemplate.GetJobTemplate(jobTemplateName);
				if( jobTemplate == null )
				{
					throw( new Exception("Invalid job template " + jobTemplateName) );
				}

				long jobId = jobTemplate.Execute( deviceName, JobTemplate.TargetTypeValue.Devices );

				// Adding to _error makes DoIt show this link to the new job instead of
				// redirecting, even when nothing failed.
				_error += "<img src='images\\\\device_small.gif'> - <a href='JobDetail.aspx?id=" + jobId.ToString() + "' target='main_frame'>Job "       + jobId.ToString()+ "</a> started.<BR>";
			}
		}

		public bool DoCommandAtServer( XmlElement xml, string deviceName )
		{
			bool success = true;
			try
			{
				System.Diagnostics.Process p = new System.Diagnostics.Process();
				string commandFilename  = xml.GetAttribute("filename");
				string commandParameters= xml.GetAttribute("arguments");
				// GetAttribute returns "" for a missing attribute, so logoutput, wait and
				// abortOnError are on unless set to "0".
				bool logOutput  = (xml.GetAttribute("logoutput") != "0" );
				bool waitEnd    = (xml.GetAttribute("wait") != "0");
				bool abortOnError = (xml.GetAttribute("abortOnError") != "0");
				string timeout  = xml.GetAttribute("timeout");

				p.StartInfo.FileName = commandFilename;
				// Example: arguments /t %Device.Name% with device Lab 1 give /t "Lab 1".
				p.StartInfo.Arguments = commandParameters.Replace( "%Device.Name%", QuoteArgument(deviceName) );

				if( logOutput )
				{
					// Redirecting standard output requires UseShellExecute to be false.
					p.StartInfo.UseShellExecute = false;
					p.StartInfo.RedirectStandardOutput = true;
				}
				/// Start the command
				p.Start();
				if( logOutput )
				{
					// The output is read as it comes, so a full pipe never stops the command.
					p.BeginOutputReadLine();
				}

				/// Wait for it if needed.
				if( waitEnd  )
				{
					if( timeout != "" )
					{
						// timeout is in milliseconds. A non-number makes Convert throw, and that
						// reaches DoIt as this device's error. On a timeout without abortOnError,
						// the method returns while the process still runs.
						if( !p.WaitForExit( Convert.ToInt32(timeout) ) && abortOnError )
						{
							throw( new Exception("Command " + commandFilename + " " + commandParameters + " timed out" ) );
						}
					}
					else
					{
						p.WaitForExit();
					}

					// The && means ExitCode is only read when abortOnError is set, and by then the
					// process has exited.
					if( abortOnError && p.ExitCode != 0 )
					{
						throw( new Exception("Command " + commandFilename + " " + commandParameters + " failed with " + p.ExitCode ) );
					}
				}
			}
			catch(System.ComponentModel.Win32Exception cmde )
			{
				// Native errors 2 (file not found) and 5 (access denied) from Process.Start are
				// rethrown with a hint; other Win32 errors are rethrown as they are.
				if( cmde.NativeErrorCode  == 2 )
				{
					throw( new Exception("File not found: " + cmde.Message + ". Check the path.", cmde ) );
				}
				if( cmde.NativeErrorCode  == 5 )
				{
					throw( new Exception( cmde.Message+". Access Denied", cmde ) );
				}

				throw( cmde );
			}
			catch( System.Exception error )
			{
				throw( error );
			} 
				
			return success;
		}

		/// <summary>
		/// The value as one argument of a command line: in double quotes, with a quote and the
		/// backslashes before it or before the closing quote escaped.
		/// </summary>
		private static string QuoteArgument( string value )
		{
			// Each quote gets a backslash and the backslashes before it are doubled: a"b becomes
			// a\"b, and x\"y becomes x\\\"y.
			value = Regex.Replace( value, @"(\\*)""", @"$1$1\""" );
			// Trailing backslashes are doubled so they do not escape the closing quote: C:\dir\
			// becomes "C:\dir\\".
			return "\"" + Regex.Replace( value, @"(\\+)$", "$1$1" ) + "\"";
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
