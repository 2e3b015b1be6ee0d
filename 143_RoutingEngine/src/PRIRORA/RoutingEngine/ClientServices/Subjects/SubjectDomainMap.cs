using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RoutingEngine.ClientServices;
using PRIRORA.IONet.Domains;
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine.ClientServices.Subjects;

namespace PRIRORA.RoutingEngine.ClientServices.Subjects
{
    /// <summary>
    /// Contains a one-to-one relationship between <see cref="Subject"/>s and <see cref="Domain"/>s.
    /// Contains utility functionality for all subject/domain conversion methods.
    /// Each domain key is mapped to its appropriate domain value.
    /// </summary>
    public sealed class SubjectDomainMap : IEnumerable<Subject>
    {
        /// <summary>Key: Subject, Value: Domain that the subject is mapped to</summary>
        private readonly Dictionary<Subject, Domain> _domainsBySubject;

        /// <summary>Permits ordered trracking of subjects as they are domained</summary>
        private readonly List<Subject> _orderedSubjects;

        /// <summary>Permits ordered tracking of domains as their subject is derived</summary>
        private readonly List<Domain> _orderedDomains;

        /// <summary>
        /// Singleton instance for an empty map. This should be used by methods that need to convey an empty map.
        /// </summary>
        public static readonly SubjectDomainMap Empty = new SubjectDomainMap(new KeyValuePair<Subject, Domain>[] { });

        /// <summary>
        /// Each subject key is paired with its associated domain (even if that domain is null which is true when I/O style is off),
        /// and the two are syncronized in a key-value pair.
        /// Example: [Key: Subject A Value: Domain, Key: Subject B, Value: null(this occurs when I/O style is off)
        /// </summary>
        /// <param name="domainsBySubject">Key: Subject, Value: Domain that the subject is mapped to</param>
        public SubjectDomainMap(IEnumerable<KeyValuePair<Subject, Domain>> domainsBySubject)
        {
            // The input is copied once into a list so it is enumerated only a single time, even if
            // it is a lazy sequence.
            UtilsLib.PriroraAssert.Assert(domainsBySubject != null, "domainsBySubject != null");
            var list = new List<KeyValuePair<Subject, Domain>>(domainsBySubject);

            // Any None key fails the whole construction; this check runs before any field is
            // filled.
            if (SequenceExtensions.HasAny<KeyValuePair<Subject, Domain>>(list, s => s.Key.Equals(Subject.None)))
            { throw new System.ArgumentException("Invalid subject", nameof(domainsBySubject)); }

            _orderedSubjects = new List<Subject>(list.Count);
            _orderedDomains  = new List<Domain>(list.Count);
            _domainsBySubject = new Dictionary<Subject, Domain>(list.Count);

            foreach (var map in list)
            {
                // The ordered lists keep every entry, duplicates included, so they can be longer
                // than the lookup dictionary.
                _orderedSubjects.Add(map.Key);
                _orderedDomains.Add(map.Value);

                // For a duplicate subject the lookup keeps the first domain, while the ordered
                // lists keep both.
                if (!_domainsBySubject.ContainsKey(map.Key))
                { _domainsBySubject[map.Key] = map.Value; }
            }
        }

        /// <summary>
        /// Returns the list of subject added to this map.
        /// </summary>
        public List<Subject> SubjectsList
        {
            // The live internal list is returned, so changes made by a caller alter this map and
            // can leave it out of step with the lookup.
            get { return _orderedSubjects; }
        }

        /// <summary>Returns the list of domains associated with the subjects in this map.</summary>
        public List<Domain> DomainsList
        {
            get { return _orderedDomains; }
        }

        /// <summary>
        /// Returns the list of <see cref="IONet.Domains.Domain"/> s associated with the currently provided subjects.
        /// First key is first value.
        /// </summary>
        public Domain[] Domains
        {
            // A fresh array each call; it stays in step with Subjects by position.
            get { return DomainsList.ToArray(); }
        }

        /// <summary>
        /// Returns all <see cref="Subject"/>s in this map.
        /// First key is first value.
        /// </summary>
        public Subject[] Subjects
        {
            get
            {
                var subjects = new Subject[SubjectsList.Count];
                for (var i = 0; i < subjects.Length; ++i)
                {
                    // Each subject is deep-cloned, so callers cannot change the subjects this map
                    // holds through this array.
                    subjects[i] = (Subject)SubjectsList[i].DeepClone();
                }
                return subjects;
            }
        }

        #region Public Methods

        /// <summary>
        /// Allows finding a domain that is associated with a particular subject.
        /// </summary>
        /// <param name="subject">The subject of interest.</param>
        /// <returns>The domain associated with the provided subject, else the null if no domain is associated.</returns>
        public Domain GetDomain(Subject subject)
        {
            UtilsLib.PriroraAssert.Assert(subject != null, "subject != null");

            // Returns null both for an unknown subject and for one mapped to null, such as a
            // subject whose IO style is Off.
            _domainsBySubject.TryGetValue(subject, out var domain);
            return domain;
        }

        /// <summary>Permits the mapper to be used just like a collection.</summary>
        /// <returns>An object that can be used to iterate over the collection</returns>
        public IEnumerator<Subject> GetEnumerator()
        {
            // Enumerates the stored subjects directly, without cloning, in insertion order.
            return _orderedSubjects.GetEnumerator();
        }
        /// <summary>Permits the mapper to be used just like a collection.</summary>
        /// <returns>An object that can be used to iterate over the collection</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion Public Methods
    }
}
