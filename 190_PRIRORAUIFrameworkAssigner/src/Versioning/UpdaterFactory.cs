/*
 * Abstract factory: subclasses supply Build, and BuildWithProgressHandler wraps it to attach a
 * progress handler to each new updater.
 */
namespace PRIRORA.UIFramework.Assigner.Versioning
{
    public abstract class UpdaterFactory
    {
        public abstract Updater Build();

        protected UpdaterFactory()
        {
        }

        internal Updater BuildWithProgressHandler(IHandlesProgress progressHandler)
        {
            Updater updater = Build();
            updater.ProgressHandler = progressHandler;
            return updater;
        }
    }
}
