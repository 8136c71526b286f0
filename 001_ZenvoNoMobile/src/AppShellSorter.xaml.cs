/*
 * Hosts the app's Shell and trims its first TabBar to the current user's permissions as soon as
 * the XAML is loaded, so the constructor must keep InitializeComponent before
 * ConfigureTabsForUser. The permission flags come from Preferences and default to false, so a user
 * with no stored value loses both restricted tabs. DisplayToastAsync is a static helper any page
 * can call to show a short toast, and it does nothing on Windows.
 */
using ZenvoNo.Mobile.Pages;
using System.Runtime.CompilerServices;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using ZenvoNo.Mobile.Classes;

namespace ZenvoNo.Mobile
{
    public partial class AppShellSorter : Shell
    {
        public AppShellSorter()
        {
            InitializeComponent();
            ConfigureTabsForUser();
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so it never pops pages or leaves the
        /// app from the Shell.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        public static async Task DisplayToastAsync(string message)
        {
            if (OperatingSystem.IsWindows())
                return; //by design

            // The toast is short-lived and uses a text size of 18. The token source cancels the
            // show after five seconds.
            IToast toast = Toast.Make(message, ToastDuration.Short, 18);
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(5));

            await toast.Show(cancellationTokenSource.Token);
        }

        private void ConfigureTabsForUser()
        {
            var canAssignOrder = Preferences.Get("CanAssignOrder", false);
            var canChangeAddress = Preferences.Get("CanChangeAddress", false);

            var adminTabBar = Items.OfType<TabBar>().FirstOrDefault();
            if (adminTabBar == null)
                return;

            // Flattens every ShellContent under every section, because routes are set on the
            // content and not on its tab.
            var allContents = adminTabBar.Items
                .OfType<ShellSection>()
                .SelectMany(s => s.Items)
                .OfType<ShellContent>()
                .ToList();

            var assignOrderContent = allContents.FirstOrDefault(x => x.Route == "AssignOrder");
            var changeAddressContent = allContents.FirstOrDefault(x => x.Route == "ChangeAddress");

            // The whole parent section is removed, not just the content. For example, with
            // CanAssignOrder false and CanChangeAddress true, only the section holding the
            // AssignOrder route disappears.
            if (!canAssignOrder && assignOrderContent != null)
            {
                // Шукаємо ShellSection, що містить цей ShellContent
                if (assignOrderContent.Parent is ShellSection section)
                {
                    adminTabBar.Items.Remove(section);
                }
            }

            if (!canChangeAddress && changeAddressContent != null)
            {
                if (changeAddressContent.Parent is ShellSection section)
                {
                    adminTabBar.Items.Remove(section);
                }
            }
        }
    }

}
