/*
 * Covers directed reachability in Graph and the scale conversion used by the overlay.
 */
using reWASDEngine.Utils;
using Xunit;

namespace reWASDCommon.Tests
{
    public class SmallHelpersTests
    {
        [Fact]
        public void PathExistFollowsDirectedEdgesOnly()
        {
            var graph = new Graph<int>();
            graph.AddEdge(1, 2);
            graph.AddEdge(2, 3);
            graph.AddEdge(3, 1);
            graph.AddEdge(4, 1);

            Assert.True(graph.PathExist(graph.FindVertex(1), graph.FindVertex(3)));
            Assert.True(graph.PathExist(graph.FindVertex(4), graph.FindVertex(2)));
            // The edges form the cycle 1→2→3→1, and 4 feeds into it. So 4 reaches 2 through 1, but
            // no edge leads back into 4.
            Assert.False(graph.PathExist(graph.FindVertex(1), graph.FindVertex(4)));
        }

        [Theory]
        [InlineData(0.3, 0.5)]
        [InlineData(0.6, 0.7)]
        [InlineData(0.8, 0.9)]
        public void ConvertScaleToNewFormatPicksTheBand(double scale, double expected)
        {
            // The last argument compares the doubles to 5 decimal places.
            Assert.Equal(expected, global::UtilsOverlay.UtilsOverlay.ConvertScaleToNewFormat(scale), 5);
        }
    }
}
