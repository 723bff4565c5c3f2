# Installs the Phoenix App Launcher from the files that Setup extracted beside this script.
# Setup runs it with -Silent and reads only the exit code: any failure ends it with a non-zero one.
param(
    [string]$Dest,
    [switch]$Silent,
    [switch]$NoDesktop,
    [switch]$NoStartMenu,
    [switch]$Launch
)

$ErrorActionPreference = 'Stop'

function Say([string]$text) {
    if (-not $Silent) { Write-Host $text }
}

Say "Kopiere die Dateien nach $Dest ..."
New-Item -ItemType Directory -Force -Path $Dest | Out-Null
Get-ChildItem -LiteralPath $PSScriptRoot -File | Where-Object { $_.Name -ne 'Install.ps1' } |
    Copy-Item -Destination $Dest -Force

# Shortcuts are opt-out, like the check boxes in Setup.
$linkDirs = @()
if (-not $NoStartMenu) { $linkDirs += "$env:APPDATA\Microsoft\Windows\Start Menu\Programs" }
if (-not $NoDesktop) { $linkDirs += [Environment]::GetFolderPath('Desktop') }
$shell = New-Object -ComObject WScript.Shell
foreach ($dir in $linkDirs) {
    Say "Lege Verknuepfung in $dir an ..."
    $link = $shell.CreateShortcut((Join-Path $dir 'Phoenix App Launcher.lnk'))
    $link.TargetPath = 'wscript.exe'
    $link.Arguments = '"' + (Join-Path $Dest 'App-Launcher.vbs') + '"'
    $link.WorkingDirectory = $Dest
    $link.Save()
}

if ($Launch) {
    Say "Starte den Launcher ..."
    Start-Process -FilePath 'powershell.exe' -ArgumentList ('-NoProfile -ExecutionPolicy Bypass -WindowStyle Hidden -File "' + (Join-Path $Dest 'Launcher.ps1') + '"')
}

Say "Fertig installiert."
