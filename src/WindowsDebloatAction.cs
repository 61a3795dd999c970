/*
 * Removes a fixed list of preinstalled Store app packages for all users by running PowerShell in
 * hidden child processes on a background thread. For each name it first queries the installed
 * package full names and then removes each one. It reports one localized line per app through the
 * caller's log callback: removed, not installed, or failed with the captured error text.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

internal static class WindowsDebloatAction
{
    private static readonly string[] AppNames = new[]
    {
        "Microsoft.BingNews",
        "Microsoft.BingWeather",
        "Microsoft.GetHelp",
        "Microsoft.Getstarted",
        "Microsoft.MicrosoftOfficeHub",
        "Microsoft.MicrosoftSolitaireCollection",
        "Microsoft.People",
        "Microsoft.WindowsFeedbackHub",
        "Microsoft.WindowsMaps",
        "Microsoft.ZuneMusic",
        "Microsoft.ZuneVideo",
        "Clipchamp.Clipchamp"
    };

    /// <summary>
    /// Work runs on a thread-pool thread, so log is called off the caller's thread. The task
    /// completes after every name is processed, and an exception such as a failed process start
    /// faults it.
    /// </summary>
    public static Task RunAsync(AppLanguage language, Action<string> log)
    {
        return Task.Run(delegate
        {
            RemoveApps(language, log);
        });
    }

    private static void RemoveApps(AppLanguage language, Action<string> log)
    {
        foreach (string appName in AppNames)
        {
            string output;
            string error;
            if (RunPowerShell("Get-AppxPackage -AllUsers -Name '" + appName + "' | Select-Object -ExpandProperty PackageFullName", out output, out error) != 0)
            {
                log(string.Format(UiText.T(language, "debloat_failed"), appName, error));
                continue;
            }

            // Each output line is one package full name, and blank lines are dropped, so empty
            // output means the app is reported as not installed.
            string[] packages = output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (packages.Length == 0)
            {
                log(string.Format(UiText.T(language, "debloat_not_installed"), appName));
                continue;
            }

            // Holds the stderr text of the last removal that failed. An empty stderr still counts
            // as a failure, because only null means success.
            string failure = null;
            foreach (string package in packages)
            {
                string removeOutput;
                string removeError;
                if (RunPowerShell("Remove-AppxPackage -AllUsers -Package '" + package.Trim() + "'", out removeOutput, out removeError) != 0)
                {
                    failure = removeError;
                }
            }

            if (failure != null)
            {
                log(string.Format(UiText.T(language, "debloat_failed"), appName, failure));
            }
            else
            {
                log(string.Format(UiText.T(language, "debloat_removed"), appName));
            }
        }
    }

    private static int RunPowerShell(string command, out string output, out string error)
    {
        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.FileName = "powershell.exe";
        startInfo.Arguments = "-NoProfile -NonInteractive -Command \"" + command + "\"";
        startInfo.UseShellExecute = false;
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardError = true;
        startInfo.CreateNoWindow = true;

        using (Process process = Process.Start(startInfo))
        {
            // stderr is drained asynchronously while stdout is read on this thread. This way a
            // child that fills its stderr pipe cannot stall while this thread is waiting on
            // stdout.
            Task<string> errorText = process.StandardError.ReadToEndAsync();
            output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            error = errorText.Result.Trim();
            return process.ExitCode;
        }
    }
}
