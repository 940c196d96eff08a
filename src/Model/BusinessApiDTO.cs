/*
 * Shape of one business as returned by the API, with nested lists for websites, logos, social
 * profiles, maps, hours, videos, photos and extra categories. Four read-only properties derive
 * display values from the data: a logo path with a bundled fallback, and three text flags, "True"
 * or "False", for website, Facebook and email. The website and Facebook flags look only at the
 * first list entry, so later entries do not change them.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace BralaVex.Model
{
    public class BusinessApiDTO
    {
        public int Business_ID { get; set; }
        public string Name { get; set; }
        public string Name_Myanmar { get; set; }
        public string Name_Myanmar3 { get; set; }
        public string Phones { get; set; }
        public string Emails { get; set; }
        public string Address { get; set; }
        public string AddressMyanmar { get; set; }
        public string Township_ID { get; set; }
        public string Township { get; set; }
        public string TownshipMyanmar { get; set; }
        public decimal Points { get; set; }
        public string BusinessProfile { get; set; }
        /// <summary>
        /// Website, Logo and SocialProfile are lists here but single strings in BusinessesDTO, so
        /// moving data between the two means picking or serialising entries.
        /// </summary>
        public List<Website> Website { get; set; }
        public List<Logo> Logo { get; set; }
        public List<SocialProfile> SocialProfile { get; set; }
        public string ProductService { get; set; }
        public List<Specialization> Specialization { get; set; }
        public List<GoogleMap> GoogleMap { get; set; }
        public List<OpeningHour> WorkingHour { get; set; }
        public List<VideoLink> VideoLink { get; set; }
        public List<Photo> Photos { get; set; }
        public List<OtherBusinessCategory> OtherBusinessCategories { get; set; }

        public string CatName { get; set; }
        public string CatNameMyanmar { get; set; }
        public string CatNameMyanmar3 { get; set; }
        public string CatNames { get; set; }
        public string BrandNames { get; set; }
        public string State { get; set; }
        public string StateMyanmar { get; set; }
        public string FullAddress { get; set; }
       
        /// <summary>
        /// Returns the first logo's src, or the bundled default image when the logo list is missing
        /// or empty.
        /// </summary>
        public string IsDefaultLogoVisible
        {
            get {
                if (Logo != null && Logo.Count > 0) {
                    // A first entry whose src is null or empty is still returned as it is; the
                    // fallback applies only when there is no entry at all.
                    return Logo[0].src;
                } else {
                    return "guide_logo.jpg";
                }
                

            }
            
            
        }

        /// <summary>
        /// Gives "True" only when the first website has a non-empty URL; a null list, an empty list
        /// or a blank first URL all give "False", whatever later entries hold.
        /// </summary>
        public string IsWebSiteVisible
        {
            get
            {
                if (Website != null && Website.Count > 0) {
                    if (!string.IsNullOrEmpty(Website[0].URL))
                    {
                        return "True";
                    }
                    else
                    {
                        return "False";
                    }
                }
                else
                {
                    return "False";
                }
                
                
            }
        }
        public string IsFacebookVisible
        {
            get {
                if (SocialProfile != null && SocialProfile.Count > 0) {
                    // Only the first social profile is checked, by a case-insensitive search for
                    // "FACEBOOK"; one without a URL is not shown.
                    if (SocialProfile[0].URL != null && SocialProfile[0].URL.ToUpper().Contains("FACEBOOK"))
                     {
                        return "True";
                    }
                    else
                    {
                        return "False";
                    }
                }else {
                    return "False";
                }
            }
        }

        public string IsEmailVisible
        {
            get {
                // Any non-empty Emails text counts, even whitespace only; the address format is
                // not checked.
                if (!string.IsNullOrEmpty(Emails)){  
                    return "True";
                }else {
                        
                    return "False";
                }
            }
        }
        
        
    }
}
