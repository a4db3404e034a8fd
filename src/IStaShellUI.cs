/*
 * Declares the contract for a Windows Forms shell window: properties that expose its forms, menu
 * items and helper objects, events for the user's menu and window actions, and methods that drive
 * its state and dialogs. Several events use CancelEventHandler, so a subscriber can set Cancel on
 * the CancelEventArgs it receives; the implementation decides how to react to that flag.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Agilent.B1500.Nls;
using Agilent.B1500.GuiModels;
using Agilent.B1500.GuiModels.Applications;
using USERFILES = Agilent.B1500.GuiModels.Applications.FileOp;
using AdminTool = Agilent.B1500.Test.Operation.IAdministrationUI;

namespace Agilent.B1500.StaShell
{
	/// <summary>
	/// Implementers must release their resources in Dispose, as IDisposable requires.
	/// </summary>
	public interface IStaShellUI : IDisposable
	{
		bool Relocatable { get; set; }

		MenuItem AboutTestMenu { get; }
		MenuItem ShowingDataDisplayMenu { get; }

		Form MainForm { get; }
		Form LayoutNorm { get; }

		IItemizer Itemizer { get; }
		/// <summary>
		/// The property type is the alias declared above for IAdministrationUI, which has the same
		/// name as the property.
		/// </summary>
		AdminTool AdminTool { get; }

		IStatusIndicatorUI StatusIndicator { get; }

		bool Visible { get; set; }

		//common events
		event System.EventHandler Invoking;

		event System.ComponentModel.CancelEventHandler QueryExiting;
		event System.ComponentModel.CancelEventHandler Exiting;
		event System.EventHandler Activated;
		event System.Windows.Forms.KeyPressEventHandler KeyPress;

		event System.ComponentModel.CancelEventHandler QueryClosingWorkspace;
		event System.EventHandler ClosingWorkspace;

		//test related events
		event System.EventHandler TestCreationSelected;
		event System.EventHandler TestEditionSelected;
		event System.EventHandler TestDeletionSelected;
		event System.ComponentModel.CancelEventHandler QueryTestSetupTransport;
		/// <summary>
		/// These handlers use the delegate type from the FileOp namespace (the USERFILES alias),
		/// not System.EventHandler.
		/// </summary>
		event USERFILES.EventHandler TestSetupImportSelected;
		event USERFILES.EventHandler QueryTestSetupExportPath;
		event USERFILES.EventHandler TestSetupExportSelected;

		//save operation events
		event System.ComponentModel.CancelEventHandler QueryDataSaveSupport;
		event System.ComponentModel.CancelEventHandler QueryDataSaving;
		event USERFILES.EventHandler QueryDataSavePath;
		event USERFILES.EventHandler DataSaveSelected;

		//show datadisplay events
		event System.EventHandler ShowingDataDisplaySelected;
		event System.EventHandler ManagingDataDisplaySelected;
		event System.EventHandler ChangingDataDisplayPropertiesSelected;

		//tool events
		event System.EventHandler ShowingInstrumentSelected;

		event System.EventHandler ShowingAboutTestSelected;
		event System.EventHandler ShowingOnlineManualSelected;

		//pop up requests
		event System.EventHandler PopupHelpMenu;
		event System.EventHandler PopupDataDisplayMenu;

		void Activate();
		void AssertBusy(bool cond);
		void EnterTestOperation();
		void ExitTestOperation();
		void ConfirmError(NlsException e);
		/// <summary>
		/// Overloads are chosen by the argument's compile-time type, so an NlsException held in a
		/// variable of type System.Exception goes to this overload.
		/// </summary>
		void ConfirmError(System.Exception e);
		void AssertCopyright(bool cond);

		void SetDomain(Control domain);
		void Close();
		void Exit();
		bool ConfirmExitProgram();
		bool ConfirmClosingWorkspace();
		void SetStandbyOn();
		void SetStandbyOff();
	}
}
