/*
 * Carries only an Advertisement_ID, the same integer ID that AdsBiz uses.
 */
namespace BralaVex.Model
{
    public class InactiveAds
    {
        public int Advertisement_ID { get; set; }
    }
}
