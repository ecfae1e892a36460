/*
 * Extends IProjectConfig with read-write project properties, so any implementation must let each
 * value be both read and replaced.
 */
using App.DataAccess;

namespace Configuration2
{
    public interface IProjectSettings : IProjectConfig
    {
        // Properties
        int Index { get; set; }
        string Name { get; set; }
        string Title { get; set; }
        string Description { get; set; }
        string Path { get; set; }
        string Key { get; set; }
        bool IsEnabled { get; set; }
        int Timeout { get; set; }
        string Tag { get; set; }
    }
}
