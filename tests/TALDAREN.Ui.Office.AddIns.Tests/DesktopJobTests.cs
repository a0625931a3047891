using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TALDAREN.Ui.Office.AddIns.Forms;
using Xunit;

namespace TALDAREN.Ui.Office.AddIns.Tests
{
    /// <summary>
    /// The jobs that run through the real proxies and the Desktop stand-in.
    /// </summary>
    public class DesktopJobTests
    {
        public DesktopJobTests()
        {
            Assert.NotNull(TestEnvironment.Desktop);
        }

        [Fact]
        public void WordFilesToKnownMatterAndFolder()
        {
            string filename = TestEnvironment.NewFile("Letter.docx", "dear sir");
            TestEnvironment.WhenShown("FileDetailsForm", form => ((FileDetailsForm)form).AcceptRecommendation());

            RecommendationFilingResult result = OfficeUtil.File(ref filename, "Letter.docx", 101, 1002, false);

            Assert.Equal(RecommendationFilingResult.Filed, result);
            Assert.Equal(Path.Combine(TestEnvironment.Store, "HH-0001", "Correspondence", "Inbound", "Letter.docx"), filename);
            Assert.Equal("dear sir", File.ReadAllText(filename));
        }
    }
}
