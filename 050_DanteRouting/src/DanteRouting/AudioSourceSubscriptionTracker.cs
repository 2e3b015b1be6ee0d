/*
 * Collects Dante audio sources as they become available and passes them in batches to the shared
 * SubscriptionRouteMatcher, which refreshes routes for them. MEF creates one shared instance. Its
 * constructor subscribes to AudioSourceLookup's availability event. Each event adds one source to
 * a Batcher, and the batch callback hands the accumulated array to RefreshAllRoutesFromSources.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.IO;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace DanteRouting
{
    [Export(typeof(IDanteRoutingInitComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class AudioSourceSubscriptionTracker : IDanteRoutingInitComponent
    {
        private readonly Batcher<IDanteAudioSource> audioSourceBatcher;
        private readonly SubscriptionRouteMatcher subscriptionRouteMatcher;

        [ImportingConstructor]
        private AudioSourceSubscriptionTracker(SubscriptionRouteMatcher subscriptionRouteMatcher)
        {
            // The callback receives every source gathered since the previous batch as a single
            // array.
            audioSourceBatcher = new Batcher<IDanteAudioSource>("DanteRouting.SubscriptionTracker", DanteRoutingTraceSource.Trace, OnAudioSourcesBatched, 1000);

            this.subscriptionRouteMatcher = subscriptionRouteMatcher;
            AudioSourceLookup.Instance.AudioSourceAvailable += OnAudioSourceAvailable;
        }

        private void OnAudioSourcesBatched(IDanteAudioSource[] audioSources)
        {
            subscriptionRouteMatcher.RefreshAllRoutesFromSources(audioSources);
        }

        private void OnAudioSourceAvailable(object sender, RegistrationEventArgs<IDanteAudioSource> e)
        {
            audioSourceBatcher.AddData(e.Item);
        }
    }
}
