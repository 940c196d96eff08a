/*
 * Display row for one currency: image, description, code and rate, with the rate kept as text.
 */
namespace BralaVex.Model
{
   public class ExchangeRate
    {
        public string Img { get; set; }
        public string Desc { get; set; }

        public string Code { get; set; }
        public string Rate { get; set; }
    }
}
