/*
 * Tests for the static helpers that hold the session's API token and the driver's task.
 */
using Microsoft.Maui.Storage;
using ZenvoNo.Mobile.Classes;

namespace ZenvoNo.Mobile.Tests;

public class SharedClassTests : AppSession
{
    [Fact]
    public async Task CheckTokenLogsInAgainOnlyWhenTheTokenHasExpired()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        var client = new HttpClient { BaseAddress = new Uri(SharedClass.apiUrl) };
        client.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        var first = SharedClass.apiToken;

        // While the token is still fresh, CheckToken must keep the same token.
        await SharedClass.CheckToken(client);
        Assert.Equal(first, SharedClass.apiToken);

        // An expiry one minute in the past, written in round-trip format, makes the token count as
        // expired.
        Preferences.Set("tokenExpiry", DateTime.Now.AddMinutes(-1).ToString("o"));
        await SharedClass.CheckToken(client);
        Assert.NotEqual(first, SharedClass.apiToken);
        // The new token must also replace the header on the client that was passed in.
        Assert.Equal(SharedClass.apiToken, client.DefaultRequestHeaders.GetValues("token").Single());
        Assert.True((await client.GetAsync("employee/5")).IsSuccessStatusCode);
    }

    [Fact]
    public async Task GetDriverTaskFollowsTheEmployeesTask()
    {
        // Logs in through LoginModel directly, without the UI, so that the task saved for this
        // account can be read.
        Assert.True(await new LoginModel().Login("driver.both", "Both#1"));
        Assert.Equal("PickupDelivery", SharedClass.GetDriverTask());
    }
}
