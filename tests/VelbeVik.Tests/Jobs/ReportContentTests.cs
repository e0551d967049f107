using System;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.PopOutMenu.Views;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.Products;
using VelbeVik.Tests.FirstRun;
using Xamarin.Forms;
using Xunit;

namespace VelbeVik.Tests.Jobs
{
    public class ReportContentTests
    {
        /// <summary>
        /// An internal user on a product page reports a content problem; the report form has the report's title,
        /// refuses an empty text, and the report reaches the backend's issue tracker (the JiraConfiguration of the
        /// backend's configuration) with the product in its summary.
        /// </summary>
        [Fact]
        public void AnInternalUsersContentReportReachesTheIssueTracker()
        {
            using var host = AppSession.Start();
            host.SignIn("anna", "anna");
            var product = host.Wait(Task.Run(() => Resolver.Resolve<INavigationElementService>().GetForContentKey("9AAC100109C", true, false)));
            host.Wait(Resolver.Resolve<INavigator>().ShowView(product, true));
            var page = host.Shows<ProductViewModel>();
            Assert.True(page.ShowReportContentButton);

            page.ReportContentCommand.Execute(null);
            var form = host.PopOut<ReportContentFormPopOutContent>();
            Assert.NotNull(UserSteps.Find<Label>(form, l => l.Text == "ReportContent_Header".Localize()));
            var send = UserSteps.Find<TileButton2>(form, b => b.Text == "ContactInformation_Popup_Send".Localize());
            Assert.False(send.Command.CanExecute(null), "an empty report can be sent");
            string problem = "The datasheet is outdated " + Guid.NewGuid().ToString("N");
            UserSteps.Find<Editor>(form).Text = problem;
            send.Tap();
            host.Answer("ReportContent_Success_Message".Localize());

            var issue = host.Kept("jira/rest/api/2/issue").Single(i => (string)i["fields"]["description"] == problem);
            Assert.Equal("9AAC100109C - " + product.Title, (string)issue["fields"]["summary"]);
            Assert.Equal("GB", (string)issue["fields"]["customfield_11407"]);
        }
    }
}
