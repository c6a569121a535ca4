#!/usr/bin/env bash
# PLAIN PLACEHOLDER ART. The original game art is not available; everything built here is a
# stand-in: one flat colour rectangle per texture (named after its colour where the name has
# one), ring outlines for Ring*, 4-tile shaded strips for the bee animation sheets, DejaVu Sans
# in place of the original fonts, and a unit cube as the only model. Sizes matter (the game
# sizes sprites, bounding boxes and physics bodies from texture sizes); looks do not.
#
# Regenerates Content/{Textures,Animations,Fonts,Models}/*.xnb (DesktopGL) from:
#   - PNGs drawn here with ImageMagick (in a temporary folder, not kept),
#   - Fonts/*.spritefont and Models/Cube.obj beside this script.
# Needs: ImageMagick `convert`, fontconfig + fonts-dejavu-core, and the MonoGame content
# builder 3.8.3 (`dotnet tool install dotnet-mgcb --version 3.8.3`); set MGCB to its path if
# it is not on PATH. Intermediate files go to a temporary folder outside the repo.
set -euo pipefail

SRC="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
CONTENT="$SRC/../Content"
MGCB="${MGCB:-$(command -v mgcb || echo /tmp/tools/mgcb)}"
WORK="$(mktemp -d /tmp/ragu_art.XXXXXX)"
trap 'rm -rf "$WORK"' EXIT
mkdir -p "$WORK"/{Textures,Animations} "$CONTENT"/{Textures,Animations,Fonts,Models}

# rect NAME WxH COLOUR  -> a flat opaque rectangle
rect() { convert -size "$2" "xc:$3" -alpha off "PNG32:$WORK/Textures/$1.png"; }
# ring NAME COLOUR      -> 128x128 circle outline on a transparent background
ring() {
  convert -size 128x128 xc:none -fill none -stroke "$2" -strokewidth 10 \
    -draw "circle 64,64 64,7" "PNG32:$WORK/Textures/$1.png"
}
# beesheet NAME C1 C2 C3 C4 -> 384x96: four 96x96 tiles, each a shade, with a dark stripe
beesheet() {
  local name=$1; shift
  local args=() x=0
  for c in "$@"; do
    args+=(-fill "$c" -draw "rectangle $x,0 $((x + 95)),95"
           -fill '#202020' -draw "rectangle $((x + 40)),16 $((x + 55)),79")
    x=$((x + 96))
  done
  convert -size 384x96 xc:black "${args[@]}" -alpha off "PNG32:$WORK/Animations/$name.png"
}

# --- Textures ---------------------------------------------------------------------------
rect Background_IntroNew 256x192  '#87CEEB'
rect Arrow               32x32    '#FFA500'
rect Credits             600x400  '#DDA0DD'
rect SmallBackground     400x200  '#90EE90'
rect GameOverBackground  256x192  '#87CEFA'
rect PinkWins            800x400  '#FF69B4'
rect YellowWins          800x400  '#FFD700'
rect WhiteWins           800x400  '#F8F8F8'
rect Pause               400x200  '#708090'
rect SpeakBubble1        300x200  '#FFFFFF'
rect Cloud1              300x150  '#E6E8EB'
rect Raindrop1           16x24    '#1E90FF'
rect Raindrop2           16x24    '#4169E1'
rect Raindrop3           16x24    '#00BFFF'
ring RingPink   '#FF69B4'
ring RingYellow '#FFD700'
ring RingWhite  '#F8F8F8'
for n in 1 2 3 4 5 6; do
  rect "PinkPlant$n"   "$((40 * n))x$((60 * n))" '#FF69B4'
  rect "YellowPlant$n" "$((40 * n))x$((60 * n))" '#FFD700'
  rect "WhitePlant$n"  "$((40 * n))x$((60 * n))" '#F0F0F0'
done
rect AWSDControl    64x64    '#A0A0A0'
rect ArrowControl   64x64    '#808080'
rect XboxController 64x64    '#107C10'
rect Ground         1600x100 '#8B5A2B'
rect Sky            256x192  '#ADD8E6'

# --- Animation sheets (built as plain textures) -------------------------------------------
beesheet PinkBeeAnimation   '#FF69B4' '#FF85C2' '#FF4FA7' '#FF9ACD'
beesheet YellowBeeAnimation '#FFD700' '#FFE340' '#F0C800' '#FFEA70'
beesheet WhiteBeeAnimation  '#F8F8F8' '#E8E8E8' '#FFFFFF' '#DCDCDC'

# --- Build ------------------------------------------------------------------------------
# One mgcb run per output folder: a source's output path is its path relative to the
# working directory, so each folder's sources sit at the top of their own working directory.
mkdir -p "$WORK/Fonts" "$WORK/Models"
cp "$SRC"/Fonts/*.spritefont "$WORK/Fonts/"
cp "$SRC"/Models/*.obj "$WORK/Models/"

build() { # FOLDER IMPORTER PROCESSOR [processor params...] -- files
  local folder=$1 importer=$2 processor=$3; shift 3
  local params=()
  while [ "$1" != "--" ]; do params+=("/processorParam:$1"); shift; done
  shift
  local builds=()
  for f in "$@"; do builds+=("/build:$(basename "$f")"); done
  (cd "$WORK/$folder" && "$MGCB" /quiet /compress /platform:DesktopGL \
      "/outputDir:$CONTENT/$folder" "/intermediateDir:$WORK/obj/$folder" \
      "/importer:$importer" "/processor:$processor" "${params[@]}" "${builds[@]}")
}

build Textures TextureImporter TextureProcessor ColorKeyEnabled=False -- "$WORK"/Textures/*.png
build Animations TextureImporter TextureProcessor ColorKeyEnabled=False -- "$WORK"/Animations/*.png
build Fonts FontDescriptionImporter FontDescriptionProcessor -- "$WORK"/Fonts/*.spritefont

# --- Model ------------------------------------------------------------------------------
# The stock model importers (OpenAssetImporter, FbxImporter, XImporter) all go through the
# native libassimp.so shipped with dotnet-mgcb 3.8.3, which needs glibc >= 2.38. Where that
# fails (e.g. Debian 12, glibc 2.36) the cube is imported by a tiny managed OBJ importer,
# compiled here into a temporary folder against the content builder's own pipeline DLLs, and
# then goes through the stock ModelProcessor all the same.
if ! build Models OpenAssetImporter ModelProcessor -- "$WORK"/Models/*.obj; then
  echo "OpenAssetImporter failed (see above); using the managed placeholder OBJ importer"
  PIPE_DLL="$(find "$(dirname "$(readlink -f "$MGCB")")" -path '*dotnet-mgcb*' \
                -name MonoGame.Framework.Content.Pipeline.dll -print -quit)"
  [ -n "$PIPE_DLL" ] || { echo "cannot find MonoGame.Framework.Content.Pipeline.dll" >&2; exit 1; }
  PIPE_DIR="$(dirname "$PIPE_DLL")"
  mkdir -p "$WORK/objimporter"
  cat > "$WORK/objimporter/ObjImporter.csproj" <<EOF
<Project Sdk="Microsoft.NET.Sdk">
  <PropertyGroup>
    <TargetFramework>net$(dotnet --version | cut -d. -f1).0</TargetFramework>
    <ImplicitUsings>disable</ImplicitUsings>
    <Nullable>disable</Nullable>
  </PropertyGroup>
  <ItemGroup>
    <Reference Include="MonoGame.Framework"><HintPath>$PIPE_DIR/MonoGame.Framework.dll</HintPath><Private>false</Private></Reference>
    <Reference Include="MonoGame.Framework.Content.Pipeline"><HintPath>$PIPE_DIR/MonoGame.Framework.Content.Pipeline.dll</HintPath><Private>false</Private></Reference>
  </ItemGroup>
</Project>
EOF
  cat > "$WORK/objimporter/ObjImporter.cs" <<'EOF'
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

// Minimal Wavefront OBJ importer (v, vt, vn, polygon faces; one mesh, one plain material).
// Like the stock OpenAssetImporter it flips the winding order and the V coordinate.
[ContentImporter(".obj", DisplayName = "Placeholder OBJ Importer", DefaultProcessor = "ModelProcessor")]
public class PlaceholderObjImporter : ContentImporter<NodeContent>
{
    public override NodeContent Import(string filename, ContentImporterContext context)
    {
        var ci = CultureInfo.InvariantCulture;
        var pos = new List<Vector3>(); var nrm = new List<Vector3>(); var uv = new List<Vector2>();
        var faces = new List<string[]>();
        foreach (var raw in File.ReadAllLines(filename))
        {
            var t = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (t.Length == 0 || t[0].StartsWith("#")) continue;
            Func<int, float> f = i => float.Parse(t[i], ci);
            switch (t[0])
            {
                case "v": pos.Add(new Vector3(f(1), f(2), f(3))); break;
                case "vn": nrm.Add(new Vector3(f(1), f(2), f(3))); break;
                case "vt": uv.Add(new Vector2(f(1), 1f - f(2))); break;
                case "f": faces.Add(t[1..]); break;
            }
        }
        string name = Path.GetFileNameWithoutExtension(filename);
        var mb = MeshBuilder.StartMesh(name);
        mb.SetMaterial(new BasicMaterialContent { DiffuseColor = new Vector3(0.8f) });
        int nCh = nrm.Count > 0 ? mb.CreateVertexChannel<Vector3>(VertexChannelNames.Normal(0)) : -1;
        int tCh = uv.Count > 0 ? mb.CreateVertexChannel<Vector2>(VertexChannelNames.TextureCoordinate(0)) : -1;
        foreach (var p in pos) mb.CreatePosition(p);
        Func<string, int, int> idx = (s, n) => { int i = int.Parse(s, ci); return i < 0 ? n + i : i - 1; };
        foreach (var face in faces)
        {
            for (int k = 1; k + 1 < face.Length; k++)               // triangle fan
                foreach (var corner in new[] { face[0], face[k + 1], face[k] }) // reversed winding
                {
                    var c = corner.Split('/');
                    if (tCh >= 0) mb.SetVertexChannelData(tCh, c.Length > 1 && c[1] != "" ? uv[idx(c[1], uv.Count)] : Vector2.Zero);
                    if (nCh >= 0) mb.SetVertexChannelData(nCh, c.Length > 2 && c[2] != "" ? nrm[idx(c[2], nrm.Count)] : Vector3.Zero);
                    mb.AddTriangleVertex(idx(c[0], pos.Count));
                }
        }
        var mesh = mb.FinishMesh();
        if (nCh < 0) MeshHelper.CalculateNormals(mesh, true);
        var root = new NodeContent { Name = name, Identity = new ContentIdentity(filename) };
        root.Children.Add(mesh);
        return root;
    }
}
EOF
  dotnet build "$WORK/objimporter/ObjImporter.csproj" -c Release -o "$WORK/objimporter/bin" \
    -p:BaseIntermediateOutputPath="$WORK/objimporter/obj/" --nologo -v q
  (cd "$WORK/Models" && "$MGCB" /quiet /compress /platform:DesktopGL \
      "/outputDir:$CONTENT/Models" "/intermediateDir:$WORK/obj/Models2" \
      "/reference:$WORK/objimporter/bin/ObjImporter.dll" \
      /importer:PlaceholderObjImporter /processor:ModelProcessor /build:Cube.obj)
fi

echo "placeholder art built into $CONTENT"
