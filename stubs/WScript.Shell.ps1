# Stand-in for the Windows shell's COM object WScript.Shell, which Linux lacks; powershell.exe in
# this folder loads it. Only what Install.ps1 calls: CreateShortcut(path), whose Save() writes the
# shortcut's properties to that path as Name=value lines, a record instead of a real .lnk.
class Shortcut {
    [string]$FullName
    [string]$TargetPath
    [string]$Arguments
    [string]$WorkingDirectory

    [void] Save() {
        "TargetPath=$($this.TargetPath)", "Arguments=$($this.Arguments)",
            "WorkingDirectory=$($this.WorkingDirectory)" | Set-Content -LiteralPath $this.FullName
    }
}

class WScriptShell {
    [Shortcut] CreateShortcut([string]$path) {
        return [Shortcut]@{ FullName = $path }
    }
}

# New-Object for anything else goes on to the real cmdlet.
function New-Object {
    if ("$args" -eq '-ComObject WScript.Shell') { return [WScriptShell]::new() }
    Microsoft.PowerShell.Utility\New-Object @args
}
