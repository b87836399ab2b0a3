/*
 * Calls the guide table's text parser and the asset task loader directly, without a scripted UI
 * session.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class TableAndAssetTests : PlayerTest
    {
        [Fact]
        public void GuideTableCollectsTheStepsOfARepeatedKeyAndSkipsABadRow()
        {
            var table = new CNewGuideTable();
            // The first line is a header. Both rows with GuideID 1 become two steps in row order.
            // The row with "x" for Function makes ParseText return false, yet key 2 still exists
            // with no steps. The blank line does not stop parsing, so key 3 is still read. Rows
            // with Function 8 set m_bEndNewGuide.
            bool ok = table.ParseText("GuideID\tSeq\tFunction\tPlayAVGID\n"
                + "1\t1\t1\t101\n"
                + "2\t1\tx\t\n"
                + "1\t2\t8\t\n"
                + "\n"
                + "3\t1\t8\t\n");

            Assert.False(ok);
            Assert.Equal(2, table.m_mapEntry[1].m_stepList.Count);
            Assert.Equal(101, table.m_mapEntry[1].m_stepList[0].m_iPlayAVGID);
            Assert.True(table.m_mapEntry[1].m_stepList[1].m_bEndNewGuide);
            Assert.Empty(table.m_mapEntry[2].m_stepList);
            Assert.True(table.m_mapEntry[3].m_stepList[0].m_bEndNewGuide);
        }

        [Fact]
        public void AssetTasksReportEachAssetThenFinish()
        {
            var loaded = new List<string>();
            float progress = 0f;
            int finished = 0;
            var listener = new Assets.Listener
            {
                onLoaded = asset => loaded.Add(asset.name),
                onProgress = p => progress = p,
                onFinish = () => finished++,
            };
            // The tasks load over frames, so RunFrames lets them finish. Each asset is reported by
            // name in list order, progress ends at 1, and onFinish fires exactly once.
            Assets.InceptTasks(new List<string> { "Table/MiscTable", "Table/ItemTable" }, 0, listener);
            RunFrames(5);

            Assert.Equal(new[] { "MiscTable", "ItemTable" }, loaded);
            Assert.Equal(1f, progress);
            Assert.Equal(1, finished);
            Assert.Contains("GachaCash", ((UnityEngine.TextAsset)Assets.Load("Table/MiscTable")).text);
        }
    }
}
