/*
 * Plain data holder for one translated label: a LabelKey paired with its LabelName text for the
 * language given by LanguageId.
 */
using Newtonsoft.Json;
using ZenvoNo.Mobile.Classes;
using System.Net.Http.Headers;

namespace ZenvoNo.Mobile
{
    public class Translation
    {
        public int TranslationId { get; set; }
        public string TranslationName { get; set; }
        public string LabelKey { get; set; }
        public int LanguageId { get; set; }
        public string LabelName { get; set; }
    }

}
