using System;
using System.Collections.Generic;
using TelemetryEngine.Utils;
using Xunit;

namespace LanteTor.Tests.TelemetryModel
{
    public class DuplicationHelperTests
    {
        class Part
        {
            public Guid PartID { get; set; }
            public Guid PageID { get; set; }
            public Guid? LinkedPartID { get; set; }
        }

        class Page
        {
            public Guid PageID { get; set; }
            public List<Part> Parts { get; set; } = new List<Part>();
        }

        [Fact]
        public void CopiesGetNewIDsThatStillReferToEachOther()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), page = Guid.NewGuid();
            var copy = new Page { PageID = page };
            copy.Parts.Add(new Part { PartID = a, PageID = page, LinkedPartID = b });
            copy.Parts.Add(new Part { PartID = b, PageID = page, LinkedPartID = a });

            DuplicationHelper.RemapIDGuids(copy, new List<string>(), new List<string> { "PageID" }, true);

            Assert.Equal(page, copy.PageID);
            Assert.NotEqual(a, copy.Parts[0].PartID);
            Assert.NotEqual(b, copy.Parts[1].PartID);
            Assert.Equal(copy.Parts[1].PartID, copy.Parts[0].LinkedPartID);
            Assert.Equal(copy.Parts[0].PartID, copy.Parts[1].LinkedPartID);
        }
    }
}
