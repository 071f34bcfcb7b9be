using System;
using System.ComponentModel;

namespace PelnoDor.Models
{
    public static class EnumExtensions
    {
        //Restituisce il testo dell'attributo Description del valore, altrimenti il suo nome
        public static string EnumDescription(this Enum value)
        {
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
    }
}
