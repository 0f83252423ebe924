/*
 * Adds one data_audit row per call, binding code, user, text and branch to @p0 to @p3.
 */
using Jalsano.Framework;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class DeductorFacade
    {
        public void SaveDataAudit(string code, int userId, string text, int branchId)
        {
            SqlHelper.ExecuteNonQuery("INSERT INTO data_audit (code, user_id, text, branch_id) VALUES (@p0, @p1, @p2, @p3)", code, userId, text, branchId);
        }
    }
}
