namespace SystemStartSequencer {
		public enum CommandAttribute {
				idToken,
				logInitialized,
				propStoreSet,
		}

    public delegate void PartitionStream(int percent);
		/// <summary>
		/// Members implemented by the sequencer's started applications.
		/// </summary>
		public interface TextFileOptions
		{
			bool SaveActivator
			{
				get ;
			}
			void DeployClient();
			void InsertAspect();
		}

		public interface ToolbarTable {
				HeartbeatTimestamps LoadNetwork
				{
					get;
				}

				string Id
				{
					get;
				}
        /// <summary>
        /// Suspended flag.
        /// </summary>
				bool Suspended
				{
					get;
					set;
				}
        /// <summary>
        /// Fault flag.
        /// </summary>
				bool Faulted 
				{
				get ;
				set ;
			}


			void ExtractLine();

        /// <summary>
        /// Include in progress flag.
        /// </summary>
			bool IncludeInProgress
			{
				get ;set ;
			}

			/// <summary>
			/// Despite its name, this holds a CommandAttribute value: idToken, logInitialized or
			/// propStoreSet.
			/// </summary>
			CommandAttribute ProcessBitness
			{
				get; set;
			}

        /// <summary>
        /// Flag marking that this application has been restarted.
        /// </summary>
				bool Restarted
				{
					get ;
					set;
				}


        /// <summary>
        /// Flag to indicate that user requested a restart.
        /// </summary>
				bool RestartRequested
				{
					get ;
					set;
				}
        /// <summary>
        /// Garbage collection requested flag.
        /// </summary>
				bool GarbageCollectionRequested
				{
					get ;
					 set;
				}
        /// <summary>
        /// Flag to indicate that dump of memory is needed.
        /// </summary>
				bool GcDumpRequested
				{
					get ;
					set;
				}

			/// <summary>
			/// Percentage value, as also reported through the PartitionStream delegate.
			/// </summary>
			int PercentClosed
			{
				get ;
				set ;
			}

        string LocalInformationEndpoint
        {
            get; set;
        }


				/// <summary>
				/// The parameter shares its name with the CommandAttribute.idToken member.
				/// </summary>
				void FindContext(string idToken);

		}
}
