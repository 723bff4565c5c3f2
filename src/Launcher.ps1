# Starts the program that launcher.config.json beside this script names, with its arguments, in
# this folder.
$config = Get-Content -Raw -LiteralPath (Join-Path $PSScriptRoot 'launcher.config.json') | ConvertFrom-Json
Start-Process -FilePath $config.path -ArgumentList $config.arguments -WorkingDirectory $PSScriptRoot
