#!/usr/bin/env bash
# Stand-in for the scale driver's installer, which is not part of this project: it only creates the
# class key HKEY_CLASSES_ROOT\CLSID\{23feb97d-5fc0-46c9-b074-20be9e71b297} in Mono's registry, kept
# on disk under MONO_REGISTRY_PATH (by default /etc/mono/registry) with key names lowercased.
mkdir -p "${MONO_REGISTRY_PATH:-/etc/mono/registry}/ClassesRoot/clsid/{23feb97d-5fc0-46c9-b074-20be9e71b297}"
