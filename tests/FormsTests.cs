/*
 * Tests for the WinForms helpers: WorkingDialog running work with arguments and a timeout, the
 * about box listing referenced assemblies, and a MercuryFormBase subclass exposing its log and
 * resources.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CALBETEC.Mercury.Common;
using Xunit;

namespace CALBETEC.Mercury.Common.Tests
{
	/// <summary>
	/// Makes the base form's protected Log and Resources readable from the tests.
	/// </summary>
	public class ShopForm : MercuryFormBase
	{
		public Log FormLog { get { return Log; } }
		public System.Resources.ResourceManager FormResources { get { return Resources; } }
	}

	public class FormsTests
	{
		[Fact]
		public void WorkingDialogReportsSuccessErrorAndTimeout()
		{
			// Create takes the function, its arguments and, last, a timeout. DoModal returns the
			// kind of result and ReturnValue holds the value: 41 + 1 = 42.
			WorkingDialog<int> add = WorkingDialog.Create<int, int>(n => n + 1, 41, 10);
			Assert.Equal(WorkResult.Success, add.DoModal(null));
			Assert.Equal(42, add.ReturnValue);

			WorkingDialog<string> join = WorkingDialog.Create<string, string, string, string>((a, b, c) => a + b + c, "x", "y", "z", 10);
			Assert.Equal(WorkResult.Success, join.DoModal(null));
			Assert.Equal("xyz", join.ReturnValue);

			// An exception thrown by the work is caught and reported as Error, with the exception
			// kept in the Error property.
			WorkingDialog<int> fail = WorkingDialog.Create<int>(() => { throw new InvalidOperationException("no stock"); }, 10);
			Assert.Equal(WorkResult.Error, fail.DoModal(null));
			Assert.Equal("no stock", fail.Error.Message);

			// The job sleeps 2.5 s against a timeout of 1, so DoModal reports Timeout. The sleep
			// after Dispose waits out the worker before the test ends.
			WorkingDialog<int> slow = WorkingDialog.Create<int>(() => { Thread.Sleep(2500); return 1; }, 1);
			Assert.Equal(WorkResult.Timeout, slow.DoModal(null));
			slow.Dispose();
			Thread.Sleep(2500);
		}

		[Fact]
		public void AboutBoxListsTheReferencedAssembliesSorted()
		{
			Assembly library = typeof(Log).Assembly;
			using (MercuryAboutBox box = new MercuryAboutBox("Example", library))
			{
				// Show and DoEvents let the form load and fill its controls before they are read.
				box.Show();
				Application.DoEvents();
				ListBox components = (ListBox)box.Controls["lbComponents"];
				string[] names = components.Items.Cast<string>().ToArray();
				// There is one list entry per referenced assembly, in current-culture order, each
				// written as the name, spaces and "Version:".
				Assert.Equal(library.GetReferencedAssemblies().Length, names.Length);
				Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture).ToArray(), names);
				Assert.Contains(names, n => n.StartsWith("log4net       Version: 2.0.12"));
				Assert.Equal("About Example", box.Text);
				Assert.Equal("CALBETEC.Mercury.Common       Version: " + MercurySystemInformation.GetSystemVersion(), box.Controls["txtApplicationInfo"].Text);
				Assert.NotNull(box.Icon);
			}
		}

		[Fact]
		public void FormBaseSubclassOpensWithLogAndResources()
		{
			using (ShopForm form = new ShopForm())
			{
				form.Show();
				Application.DoEvents();
				Assert.True(form.IsHandleCreated);
				Assert.True(form.FormLog.IsLogLevelEnabledFor(LogLevel.Info));
				Assert.NotNull(form.FormResources);
			}
		}
	}
}
