/*
 * Read-only flags reporting whether joins, paging, schemas and batches are supported.
 */
namespace App.DataAccess
{
    public interface IFeatureSet
    {
        bool SupportsJoin { get; }

        bool SupportsPaging { get; }

        bool SupportsSchemas { get; }

        bool SupportsBatch { get; }
    }
}
