#!/usr/bin/env bash
# Builds a local Flexible feed for a try run of Update and Flexible:
#   $1/Sample Vendor Co./Flex/.nuget/packages   (NugetPackages.Local.Source when FLEXIBLE_COMMON_DOCUMENTS=$1)
# with Flexible.Deployment 1.0.0 and 1.1.0 (each holding a FlexibleAssistant.exe of that file version),
# Flex.Api 1.0.0 and 1.2.0, Flex.Identity 1.0.0, the NuGet.CommandLine tool that Update installs, and
# the sleet.packageindex.json index. Flexible.Deployment 1.0.0's assistant is also put in place as
# the installed one. Needs dotnet and mono (nuget.exe packs the packages).
set -euo pipefail
root="${1:?usage: make-try-feed.sh <folder>}"
app="$root/Sample Vendor Co./Flex"
feed="$app/.nuget/packages"
work="$(mktemp -d)"
mkdir -p "$feed" "$app/Flexible"

# The NuGet command line that Update installs as a Cake tool (served version).
cat > "$work/dl.csproj" <<'X'
<Project Sdk="Microsoft.NET.Sdk">
  <PropertyGroup><TargetFramework>net10.0</TargetFramework></PropertyGroup>
  <ItemGroup><PackageDownload Include="NuGet.CommandLine" Version="[6.12.5]" /></ItemGroup>
</Project>
X
dotnet restore "$work/dl.csproj" -v q >/dev/null
nugetpkg="$HOME/.nuget/packages/nuget.commandline/6.12.5"
cp "$nugetpkg/nuget.commandline.6.12.5.nupkg" "$feed/NuGet.CommandLine.6.12.5.nupkg"
nuget="mono $nugetpkg/tools/NuGet.exe"

# An assembly named FlexibleAssistant with the given file version stands for the assistant.
assistant() {
  mkdir -p "$work/fa$1"
  cat > "$work/fa$1/FlexibleAssistant.csproj" <<X
<Project Sdk="Microsoft.NET.Sdk">
  <PropertyGroup><TargetFramework>net10.0</TargetFramework><FileVersion>$1</FileVersion></PropertyGroup>
</Project>
X
  echo "namespace FlexibleAssistant { public static class Stamp { } }" > "$work/fa$1/Stamp.cs"
  dotnet build "$work/fa$1" -c Release -o "$work/fa$1/out" -v q >/dev/null
  cp "$work/fa$1/out/FlexibleAssistant.dll" "$work/fa$1/FlexibleAssistant.exe"
}

pack() { # id version file
  local dir="$work/$1.$2"
  mkdir -p "$dir"
  cp "$3" "$dir/"
  cat > "$dir/$1.nuspec" <<X
<?xml version="1.0"?>
<package><metadata><id>$1</id><version>$2</version><authors>try</authors><description>$1 for a try run</description></metadata>
<files><file src="$(basename "$3")" target="" /></files></package>
X
  $nuget pack "$dir/$1.nuspec" -OutputDirectory "$feed" -NoPackageAnalysis >/dev/null
}

for v in 1.0.0 1.1.0; do assistant $v; pack Flexible.Deployment $v "$work/fa$v/FlexibleAssistant.exe"; done
cp "$work/fa1.0.0/FlexibleAssistant.exe" "$app/Flexible/FlexibleAssistant.exe"
echo "Flex API" > "$work/readme.txt"
for v in 1.0.0 1.2.0; do pack Flex.Api $v "$work/readme.txt"; done
pack Flex.Identity 1.0.0 "$work/readme.txt"

cat > "$feed/sleet.packageindex.json" <<X
{
  "packages": {
    "Flexible.Deployment": [ "1.0.0", "1.1.0" ],
    "Flex.Api": [ "1.0.0", "1.2.0" ],
    "Flex.Identity": [ "1.0.0" ],
    "NuGet.CommandLine": [ "6.12.5" ]
  },
  "symbols": {}
}
X
rm -rf "$work"
ls "$feed"
