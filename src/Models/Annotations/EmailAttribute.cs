/*
 * Checks an e-mail address by delegating to the framework's EmailAddressAttribute, with two added
 * options. AllowEmptyString lets null or empty values pass, and PreventSpecialCharacters rejects
 * addresses containing any of + $ ? = , % & / : ;. The error message, type name, TypeId and
 * matching all come from the inner attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace Act.Web.Http.Models.Annotations
{
    public class EmailAttribute : DataTypeAttribute
    {
        private EmailAddressAttribute innerAttr;
        private Regex preventSpecialCharacterRegex = new Regex(@"[\+\$\?=,%&/:;]+", RegexOptions.Compiled);

        public EmailAttribute()
            : base(DataType.EmailAddress)
        {
            innerAttr = new EmailAddressAttribute();
            this.AllowEmptyString = false;
            this.PreventSpecialCharacters = false;
        }

        public bool AllowEmptyString { get; set; }
        public override bool RequiresValidationContext => innerAttr.RequiresValidationContext;
        public override object TypeId => innerAttr.TypeId;
        public bool PreventSpecialCharacters { get; set; }

        public override string FormatErrorMessage(string name)
        {
            return innerAttr.FormatErrorMessage(name);
        }

        public override string GetDataTypeName()
        {
            return innerAttr.GetDataTypeName();
        }

        public override bool IsValid(object value)
        {
            // value must be null or a string, since the direct cast throws for any other type.
            string str = (string)value;
            if (AllowEmptyString && string.IsNullOrEmpty(str))
                return true;

            //Even though an email might be valid according to RFC and regex, there are further checks needed to prevent XSS attacks
            if (PreventSpecialCharacters && !String.IsNullOrEmpty(str) && preventSpecialCharacterRegex.IsMatch(str))
                return false;

            return innerAttr.IsValid(value);
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (AllowEmptyString && string.IsNullOrEmpty(value as string))
                return ValidationResult.Success;

            // The empty check is repeated here so that success is returned without the base path.
            // That path would call IsValid(object) and format an error message.
            return base.IsValid(value, validationContext);
        }

        public override bool Match(object obj)
        {
            return innerAttr.Match(obj);
        }

        public override string ToString()
        {
            return innerAttr.ToString();
        }
    }
}
