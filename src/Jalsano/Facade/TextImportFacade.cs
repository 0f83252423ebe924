using Jalsano.Framework;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class TextImportFacade
    {
        /// <summary>
        /// Stores the RT file number of this run, so that the next run takes the next one.
        /// </summary>
        public void SaveRTFileNo()
        {
            SqlHelper.ExecuteNonQuery("UPDATE rt_file SET number = number + 1");
        }

        /// <summary>
        /// Stores the month's status with today's date: whether OLTAS files were generated (which marks
        /// the challans of this run's RT file number as sent) and whether a TTUM file was.
        /// </summary>
        public void SetOltasStatus(int month, int value1, int value2, bool oltasGenerated, bool flag2, bool flag3, bool ttumGenerated)
        {
            SqlHelper.ExecuteNonQuery(
                "INSERT INTO oltas_status (month, oltas_generated, ttum_generated, status_date) VALUES (@p0, @p1, @p2, current_date) " +
                "ON CONFLICT (month) DO UPDATE SET oltas_generated = EXCLUDED.oltas_generated, ttum_generated = EXCLUDED.ttum_generated, " +
                "status_date = EXCLUDED.status_date", month, oltasGenerated, ttumGenerated);
            if (oltasGenerated)
            {
                SqlHelper.ExecuteNonQuery("UPDATE challan SET oltas_sent = true WHERE NOT oltas_sent AND rt_file_no = (SELECT number FROM rt_file)");
            }
        }
    }
}
