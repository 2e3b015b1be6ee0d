/*
 * Exposes a nullable SurfaceId and an event that signals when it changes.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public interface IProvidesSurfaceId
    {
        SurfaceId? GetSurfaceId();
        event EventHandler SurfaceIdChanged;
    }
}
