/*
 * Exercises SearchRunner directly, with no window. One test checks the event order and final state
 * after a connection failure; the other checks that Stop ends a search stuck on a server that
 * never replies.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Ads;
using Xunit;

public class SearchRunnerTests
{
    [Fact]
    public void FailedSearchRaisesErrorThenCompleteWithNoResult()
    {
        // No server listens on port 1.
        SearchRunner runner = new SearchRunner();
        runner.Searcher = new ActiveDirectorySearcher();
        runner.Searcher.Domain = "localhost:1";
        List<string> events = new List<string>();
        runner.SearchError += (sender, x) => events.Add("error");
        runner.SearchComplete += (sender, e) => events.Add("complete");

        runner.Start();
        SearchTests.Pump(() => events.Contains("complete"));

        Assert.Equal(new[] { "error", "complete" }, events);
        Assert.Null(runner.Result);
        Assert.False(runner.IsStillSearching);
    }

    [Fact]
    public void StopEndsASearchThatHangs()
    {
        // A listener that accepts and never answers.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            SearchRunner runner = new SearchRunner();
            runner.Searcher = new ActiveDirectorySearcher();
            runner.Searcher.Domain = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            int completed = 0;
            runner.SearchComplete += (sender, e) => completed++;

            runner.Start();
            // Blocks until the search has connected, so the runner is certainly mid-search when
            // IsStillSearching is checked.
            TcpClient client = listener.AcceptTcpClient();
            Assert.True(runner.IsStillSearching);

            runner.Stop();
            // Stop must raise SearchComplete exactly once before it returns, because the count is
            // checked right after.
            Assert.False(runner.IsStillSearching);
            Assert.Equal(1, completed);
            client.Close();
        }
        finally
        {
            listener.Stop();
        }
    }
}
