/*
 * These tests check that the licence passed to TestFrame decides which views the main window hosts
 * and which tree nodes it shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheStartedProgramsLicenceGrantsNoViewAndMainFormSaysSo()
		{
			// A License built with no package grants nothing: no views, an empty tree, and a
			// status text that mentions the licence.
			using (TestFrame frame = new TestFrame(new License()))
			{
				Assert.Empty(frame.Form.Views);
				Assert.Equal(0, frame.Form.NavigationTree.Nodes.Count);
				Assert.Contains("licensed", frame.Form.StatusText);
			}
		}

		[Fact]
		public void MainFormListsTheViewsThePackageGrants()
		{
			using (TestFrame frame = new TestFrame(PackageType.Simple))
			{
				List<string> hosted = new List<string>();
				foreach (CommonView view in frame.Form.Views)
				{
					hosted.Add(view.GetType().Name);
				}
				Assert.Contains("SignalControlView", hosted);
				Assert.Contains("SignalGroupsView", hosted);
				Assert.Contains("IntergreenMatricesView", hosted);
				// Full/Epics-only views are not granted by the Simple package
				Assert.DoesNotContain("EditStageAssignmentView", hosted);
				Assert.DoesNotContain("DetectorsView", hosted);
				// Every tree node must lead to a hosted view, and the signal control view is the
				// one shown first.
				foreach (System.Windows.Forms.TreeNode node in frame.Form.NavigationTree.Nodes)
				{
					Assert.Contains(((DescriptorNode)node).AssociatedView, frame.Form.Views);
				}
				Assert.Same(frame.Form.Views.First(v => v is SignalControlView), frame.Form.CurrentView);
			}
		}
	}
}
