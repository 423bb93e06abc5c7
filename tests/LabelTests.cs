/*
 * Checks how labels are listed and deleted. A label flagged LabelIsinner is left out of ListLabels
 * but is returned by ListAllLabels. DelLabel reports one row the first time it runs on an id and
 * zero once that row is gone.
 */
using System.Linq;
using VALRELIO.Auth.Action.RegCenter;
using VALRELIO.Auth.Biz.Entities;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class LabelTests : StoreTest
    {
        [Fact]
        public void InnerLabelsAreListedOnlyByListAllLabels()
        {
            var action = new AuthLabelAction();
            long common = action.RegLabel(new Label { LabelName = "Common" });
            long inner = action.RegLabel(new Label { LabelName = "System", LabelIsinner = true });

            Assert.Equal(new[] { common }, action.ListLabels().Select(l => l.LabelId));
            Assert.Equal(new[] { common, inner }, action.ListAllLabels().Select(l => l.LabelId));

            Assert.Equal(1, action.DelLabel(new Label { LabelId = inner }));
            // The second delete finds no row, so it returns 0 instead of throwing.
            Assert.Equal(0, action.DelLabel(new Label { LabelId = inner }));
            Assert.Equal(new[] { common }, action.ListAllLabels().Select(l => l.LabelId));
        }
    }
}
