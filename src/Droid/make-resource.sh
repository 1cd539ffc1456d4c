#!/usr/bin/env bash
# Makes Resource.designer.cs, the C# Resource class, from the R class that aapt makes of the
# manifest and the resources: class and field names capitalized as Xamarin.Android names them.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
out=$1
gen=$(dirname "$out")/aapt
mkdir -p "$gen"
aapt package -f -m -J "$gen" -M "$here/Properties/AndroidManifest.xml" -S "$here/Resources" \
    -I /usr/share/android-framework-res/framework-res.apk
{
    echo "namespace Dorriro.MobApp.SYROLIX.Droid"
    echo "{"
    sed -n -e 's/^public final class R {/    public partial class Resource {/p' \
        -e 's/^    public static final class \(.\)\(.*\) {/        public partial class \U\1\E\2 {/p' \
        -e 's/^        public static final int \(.\)\([^=]*\)=\(.*\);/            public const int \U\1\E\2 = \3;/p' \
        -e 's/^    }/        }/p' -e 's/^}/    }/p' "$gen/dorriro/mobapp/syrolix/R.java"
    echo "}"
} > "$out"
