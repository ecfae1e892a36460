/*
 * Report contract in two forms: a full one taking server, database and schema, and a short one
 * taking only table and filter; both table readers also take a ReportDocument.
 */
using App.DataAccess;
using System.Data;

namespace App.DataServices
{
    public interface IReportService
    {
        ReportDocument BuildReport(string server, string database, string schema, string table, string filter, int pageSize);

        ReportDocument BuildReportPage(string table, string filter, int pageSize);

        DataTable ReportTable(string server, string database, string schema, string table, string filter, string order, ReportDocument document);

        DataTable ReportTableSimple(string table, string filter, ReportDocument document);
    }
}
