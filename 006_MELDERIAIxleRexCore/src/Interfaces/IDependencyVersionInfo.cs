/*
 * Read-only dependency version details, each a single string except NlcsVersions, which is an
 * array.
 */
namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IDependencyVersionInfo
    {
        string AhnVersion { get; }

        string AhnServiceUrl { get; }

        string Bag3DVersion { get; }

        string Bag3DReleaseNotesUrl { get; }

        string[] NlcsVersions { get; }
    }
}
