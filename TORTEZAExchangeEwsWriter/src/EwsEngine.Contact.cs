/*
 * Converts one source contact item into an Exchange library Contact, one field section at a time.
 * Most text fields are copied only when they are neither null nor empty, and many pass through the
 * shared regEx field, with either the shared replacement string or an empty string. The body comes
 * from HTML first, then from RTF converted to HTML by two converters with a plain-text fallback,
 * then from plain text. Numeric codes for importance, mailing address, gender, sensitivity and
 * flag status are mapped by switch statements. Any exception is logged, and the partly filled
 * contact is still returned.
 */
using System;
using Independentsoft.Exchange;
using Logger;
using System.Windows.Forms;
using Itenso.Rtf;
using Itenso.Rtf.Support;
using Itenso.Rtf.Converter.Html;
using System.Globalization;

namespace TORTEZA.ExchangeEwsWriter
{
	internal partial class EwsEngine
	{
		/// <summary>
		/// Builds and returns a new Contact and never returns null, because the object is created
		/// before the try block and returned after the catch. A caller cannot tell from the result
		/// whether mapping stopped early, since a failure only shows up in the log. The source item
		/// is mostly only read, but its WebPage field is rewritten in place.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Independentsoft.Exchange.Contact convertContactItemToEwsContact(TORTEZA.SysMessagingItems.ContactItem f_sysContactItem)
		{
			// Created outside the try so the catch and the final return still have it. If one
			// section throws, every section after it is left unset.
			Independentsoft.Exchange.Contact ewsContact = new Independentsoft.Exchange.Contact();
			// Serves only as a scratch holder for e-mail addresses, display names and the
			// assistant name. Its values are copied into the contact, and the object itself is
			// never attached.
			Independentsoft.Exchange.EmailAddress ewsEmailAddress = new EmailAddress();
			// Filled by the flag section and attached to the contact only when there is a status
			// or a due date to carry.
			Independentsoft.Exchange.Flag   ewsFlag = new Independentsoft.Exchange.Flag();
			try
			{			
				#region Set Body
				// The first non-null body wins: HTML, then RTF, then plain text. An empty but
				// non-null HTMLBody still wins, so any RTF body is ignored and the contact gets an
				// empty HTML body.
				if(f_sysContactItem.HTMLBody != null)
					ewsContact.Body = new Body(regEx.Replace(f_sysContactItem.HTMLBody,""), BodyType.HTML);
				else if(f_sysContactItem.RTFBody != null)
				{
					bool blnConvertError = false;
					// A new helper is created for each RTF body and used for this one conversion
					// only.
					TORTEZA.MessagingHelper.MailManipulator objHelper = new TORTEZA.MessagingHelper.MailManipulator();
					// First converter. A non-empty result is used directly with blnConvertError
					// still false, and an empty or null result sends the RTF on to the second
					// converter.
					string strHTMBody = objHelper.Convert_RTF_to_HTML(f_sysContactItem.RTFBody);
					if(string.IsNullOrEmpty(strHTMBody))
					{
						blnConvertError = false;
						// The second converter reports failure through the out flag. An empty
						// result is also treated as failure, so either case leads to the
						// plain-text fallback.
						strHTMBody = this.ConvertRtfToHtml(f_sysContactItem.RTFBody,out blnConvertError);
						if(string.IsNullOrEmpty(strHTMBody))
							blnConvertError = true;
					}

					if(blnConvertError == false && !string.IsNullOrEmpty(strHTMBody))
						ewsContact.Body = new Body(strHTMBody,BodyType.HTML);
					else
					{
						// This is the last resort when both converters fail. The RichTextBox
						// parses the RTF and keeps only its plain text, so formatting is lost but
						// the note text survives, sent as plain text.
						// The control is a Windows Forms component holding native resources, so it
						// is disposed as soon as this block ends, even when the RTF throws.
						using RichTextBox oRichTextBox = new RichTextBox();
						// Setting Rtf parses the source text. If it throws on malformed RTF,
						// control jumps to the catch below and every field after the body stays
						// unset.
						oRichTextBox.Rtf = f_sysContactItem.RTFBody;
						ewsContact.Body = new Body(oRichTextBox.Text);
					}
				}
				else
				{
					// Plain text is used only when both HTMLBody and RTFBody are null. An empty
					// plain body leaves Body unset instead of creating an empty one.
					if (f_sysContactItem.Body != null && f_sysContactItem.Body != "")
					{
						ewsContact.Body = new Body(regEx.Replace(f_sysContactItem.Body, ""));
					}
				}
				#endregion


				#region Set BusinessAddress
				// Each address, city, country, postal code, state, street and fax section below,
				// for business, home and other, follows this pattern: skip null or empty, copy the
				// value, then run regEx with replacement over the copy.
				if(f_sysContactItem.BusinessAddress != null && f_sysContactItem.BusinessAddress != "")
				{
					ewsContact.BusinessAddress = f_sysContactItem.BusinessAddress;
					ewsContact.BusinessAddress = regEx.Replace(ewsContact.BusinessAddress, replacement);
				}
				#endregion

				#region Set BusinessAddressCity
				if(f_sysContactItem.BusinessAddressCity != null && f_sysContactItem.BusinessAddressCity != "")
				{
					ewsContact.BusinessAddressCity = f_sysContactItem.BusinessAddressCity;
					ewsContact.BusinessAddressCity = regEx.Replace(ewsContact.BusinessAddressCity, replacement);
				}
				#endregion

				#region Set BusinessAddressCountry
				if(f_sysContactItem.BusinessAddressCountry != null && f_sysContactItem.BusinessAddressCountry != "")
				{
					ewsContact.BusinessAddressCountry = f_sysContactItem.BusinessAddressCountry;
					ewsContact.BusinessAddressCountry = regEx.Replace(ewsContact.BusinessAddressCountry, replacement);
				}
				#endregion

				#region Set BusinessAddressPostalCode
				if(f_sysContactItem.BusinessAddressPostalCode != null && f_sysContactItem.BusinessAddressPostalCode != "")
				{
					ewsContact.BusinessAddressPostalCode = f_sysContactItem.BusinessAddressPostalCode;
					ewsContact.BusinessAddressPostalCode = regEx.Replace(ewsContact.BusinessAddressPostalCode, replacement);
				}
				#endregion

				#region Set BusinessAddressState
				if(f_sysContactItem.BusinessAddressState != null && f_sysContactItem.BusinessAddressState != "")
				{
					ewsContact.BusinessAddressState = f_sysContactItem.BusinessAddressState;
					ewsContact.BusinessAddressState = regEx.Replace(ewsContact.BusinessAddressState, replacement);
				}
				#endregion

				#region Set BusinessAddressStreet
				if(f_sysContactItem.BusinessAddressStreet != null && f_sysContactItem.BusinessAddressStreet != "")
				{
					ewsContact.BusinessAddressStreet = f_sysContactItem.BusinessAddressStreet;
					ewsContact.BusinessAddressStreet = regEx.Replace(ewsContact.BusinessAddressStreet, replacement);
				}
				#endregion

				#region Set BusinessFaxNumber
				if(f_sysContactItem.BusinessFaxNumber != null && f_sysContactItem.BusinessFaxNumber != "")
				{
					ewsContact.BusinessFax = f_sysContactItem.BusinessFaxNumber;
					ewsContact.BusinessFax = regEx.Replace(ewsContact.BusinessFax, replacement);
				}
				#endregion

				#region Set BusinessHomePage
				// The home page is cleaned in three steps before validation: a null or empty value
				// is skipped, every space is removed, then regEx runs with replacement.
				if(f_sysContactItem.BusinessHomePage  != null &&  f_sysContactItem.BusinessHomePage != "")
				{
					string strBusinessHomePage = f_sysContactItem.BusinessHomePage;
					if(strBusinessHomePage.Contains(" "))
						strBusinessHomePage = strBusinessHomePage.Replace(" ","");

					strBusinessHomePage = regEx.Replace(strBusinessHomePage, replacement);
					Uri result = null;
					// Only an absolute URI is kept. A value without a scheme, such as a bare host
					// name, fails TryCreate, so the property is set to null and the original
					// uncleaned value is logged.
					if(!Uri.TryCreate(strBusinessHomePage, UriKind.Absolute, out result)||(null == result))
					{
						ewsContact.BusinessHomePage = null;
						m_objLogFile.LogError("EwsEngine","convertContactItemToEwsContact","URL is not valid : " +f_sysContactItem.BusinessHomePage);
						result = null;
					}
					else
						ewsContact.BusinessHomePage = strBusinessHomePage;

					strBusinessHomePage = null;
				}
				#endregion

				#region Set BusinessTelephoneNumber
				// Telephone numbers, unlike the text fields, are copied exactly as given with no
				// regEx pass. This holds for every phone and pager section in the method.
				if(f_sysContactItem.BusinessTelephoneNumber != null && f_sysContactItem.BusinessTelephoneNumber != "")
					ewsContact.BusinessPhone = f_sysContactItem.BusinessTelephoneNumber;
				#endregion

				#region Set Business2TelephoneNumber
				if(f_sysContactItem.Business2TelephoneNumber != null && f_sysContactItem.Business2TelephoneNumber != "")
					ewsContact.BusinessPhone2 = f_sysContactItem.Business2TelephoneNumber;
				#endregion

				#region Set CarTelephoneNumber
				if(f_sysContactItem.CarTelephoneNumber != null && f_sysContactItem.CarTelephoneNumber != "")
				{
					ewsContact.CarPhone = f_sysContactItem.CarTelephoneNumber;
				}
				#endregion

				#region Set CallbackTelephoneNumber
				if(f_sysContactItem.CallbackTelephoneNumber != null && f_sysContactItem.CallbackTelephoneNumber != "")
				{
					ewsContact.CallbackPhone = f_sysContactItem.CallbackTelephoneNumber;
				}
				#endregion

				#region Set Categories
				// Categories may be separated by commas or semicolons. For example "Work;
				// ,Friends" splits into "Work", " " and "Friends". Trimming turns the middle piece
				// into an empty string, which is skipped, so two categories are added.
				if(f_sysContactItem.Categories != null)
				{
					char[] delimiterChars = {',' , ';'};
					string[] category = f_sysContactItem.Categories.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
					foreach (string s in category)
					{
						string cat = s.Trim();
						if(cat != "")
						{
							cat = regEx.Replace(cat, replacement);
							ewsContact.Categories.Add(cat);
						}
					}
				}
				#endregion

				#region Set CompanyName
				// CompanyName takes priority, and the Companies list is read only when CompanyName
				// is null or empty.
				if(f_sysContactItem.CompanyName != null && f_sysContactItem.CompanyName != "")
				{
					ewsContact.CompanyName = f_sysContactItem.CompanyName;
					ewsContact.CompanyName = regEx.Replace(ewsContact.CompanyName, replacement);
				}
				else
				{
					if(f_sysContactItem.Companies != null && f_sysContactItem.Companies != "")
					{
						string[] strCompanies = null;
						char[] delimiterChars = {';',','};
						// The list is split only when it contains a semicolon, and then both
						// semicolons and commas separate entries. A value with commas but no
						// semicolon stays one entry, so "A,B" is kept whole apart from the regEx
						// pass.
						if(f_sysContactItem.Companies.Contains(";"))
						{
							strCompanies = f_sysContactItem.Companies.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
						}
						else
							strCompanies = new string[] {regEx.Replace(f_sysContactItem.Companies,"")};
						// Each entry is added to Companies and also assigned to CompanyName, so
						// CompanyName ends up as the last entry. For example "A;B" gives Companies
						// A and B and CompanyName B. Split entries are not trimmed before the
						// regEx pass.
						foreach(string strCompany in strCompanies)
						{
							ewsContact.Companies.Add(regEx.Replace(strCompany,""));
							ewsContact.CompanyName = regEx.Replace(strCompany,"");
						}
						
					}
				}
				#endregion

				#region Set Department
				if(f_sysContactItem.Department != null && f_sysContactItem.Department != "")
				{
					ewsContact.Department = f_sysContactItem.Department;
					ewsContact.Department = regEx.Replace(ewsContact.Department, replacement);
				}
				#endregion

				#region Set HomeAddress
				if(f_sysContactItem.HomeAddress != null && f_sysContactItem.HomeAddress != "")
				{
					ewsContact.HomeAddress = f_sysContactItem.HomeAddress;
					ewsContact.HomeAddress = regEx.Replace(ewsContact.HomeAddress, replacement);
				}
				#endregion

				#region Set HomeAddressCity
				if(f_sysContactItem.HomeAddressCity != null && f_sysContactItem.HomeAddressCity != "")
				{
					ewsContact.HomeAddressCity = f_sysContactItem.HomeAddressCity;
					ewsContact.HomeAddressCity = regEx.Replace(ewsContact.HomeAddressCity, replacement);
				}
				#endregion

				#region Set HomeAddressCountry
				if(f_sysContactItem.HomeAddressCountry != null && f_sysContactItem.HomeAddressCountry != "")
				{
					ewsContact.HomeAddressCountry = f_sysContactItem.HomeAddressCountry;
					ewsContact.HomeAddressCountry = regEx.Replace(ewsContact.HomeAddressCountry, replacement);
				}
				#endregion

				#region Set HomeAddressPostalCode
				if(f_sysContactItem.HomeAddressPostalCode != null && f_sysContactItem.HomeAddressPostalCode != "")
				{
					ewsContact.HomeAddressPostalCode = f_sysContactItem.HomeAddressPostalCode;
					ewsContact.HomeAddressPostalCode = regEx.Replace(ewsContact.HomeAddressPostalCode, replacement);
				}
				#endregion

				#region Set HomeAddressState
				if(f_sysContactItem.HomeAddressState != null && f_sysContactItem.HomeAddressState != "")
				{
					ewsContact.HomeAddressState = f_sysContactItem.HomeAddressState;
					ewsContact.HomeAddressState = regEx.Replace(ewsContact.HomeAddressState, replacement);
				}
				#endregion

				#region Set HomeAddressStreet
				if(f_sysContactItem.HomeAddressStreet != null && f_sysContactItem.HomeAddressStreet != "")
				{
					ewsContact.HomeAddressStreet = f_sysContactItem.HomeAddressStreet;
					ewsContact.HomeAddressStreet = regEx.Replace(ewsContact.HomeAddressStreet, replacement);
				}
				#endregion

				#region Set HomeFaxNumber
				if(f_sysContactItem.HomeFaxNumber != null && f_sysContactItem.HomeFaxNumber != "")
				{
					ewsContact.HomeFax = f_sysContactItem.HomeFaxNumber;
					ewsContact.HomeFax = regEx.Replace(ewsContact.HomeFax, replacement);
				}
				#endregion

				#region Set HomeTelephoneNumber
				if(f_sysContactItem.HomeTelephoneNumber != null && f_sysContactItem.HomeTelephoneNumber != "")
					ewsContact.HomePhone = f_sysContactItem.HomeTelephoneNumber;
				#endregion

				#region Set Home2TelephoneNumber
				if(f_sysContactItem.Home2TelephoneNumber != null && f_sysContactItem.Home2TelephoneNumber != "")
					ewsContact.HomePhone2 = f_sysContactItem.Home2TelephoneNumber;
				#endregion

				#region Set Importance
				// Source importance codes map as 2 High, 1 Normal and 0 Low. Any other value, such
				// as 3 or -1, sets None.
				switch(f_sysContactItem.Importance)
				{
					case 2:
						ewsContact.Importance = Independentsoft.Exchange.Importance.High;
						break;
					case 1:
						ewsContact.Importance = Independentsoft.Exchange.Importance.Normal;
						break;
					case 0:
						ewsContact.Importance = Independentsoft.Exchange.Importance.Low;
						break;
					default:
						ewsContact.Importance = Independentsoft.Exchange.Importance.None;
						break;
				}
				#endregion

				#region Set IMAddress
				// The IM address, job title and manager name pass through regEx with an empty
				// string rather than the shared replacement.
				if(f_sysContactItem.IMAddress != null && f_sysContactItem.IMAddress != "")
					ewsContact.InstantMessengerAddress1 = regEx.Replace(f_sysContactItem.IMAddress,"");
				#endregion

				#region Set JobTitle
				if(f_sysContactItem.JobTitle != null && f_sysContactItem.JobTitle != "")
					ewsContact.JobTitle = regEx.Replace(f_sysContactItem.JobTitle,"");
				#endregion

				#region Set ManagerName
				if(f_sysContactItem.ManagerName != null && f_sysContactItem.ManagerName != "")
					ewsContact.Manager = regEx.Replace(f_sysContactItem.ManagerName,"");
				#endregion

				#region Set OtherAddress
				if(f_sysContactItem.OtherAddress != null && f_sysContactItem.OtherAddress != "")
				{
					ewsContact.OtherAddress = f_sysContactItem.OtherAddress;
					ewsContact.OtherAddress = regEx.Replace(ewsContact.OtherAddress, replacement);
				}
				#endregion

				#region Set OtherAddressCity
				if(f_sysContactItem.OtherAddressCity != null && f_sysContactItem.OtherAddressCity != "")
				{
					ewsContact.OtherAddressCity = f_sysContactItem.OtherAddressCity;
					ewsContact.OtherAddressCity = regEx.Replace(ewsContact.OtherAddressCity, replacement);
				}
				#endregion

				#region Set OtherAddressCountry
				if(f_sysContactItem.OtherAddressCountry != null && f_sysContactItem.OtherAddressCountry != "")
				{
					ewsContact.OtherAddressCountry = f_sysContactItem.OtherAddressCountry;
					ewsContact.OtherAddressCountry = regEx.Replace(ewsContact.OtherAddressCountry, replacement);
				}
				#endregion

				#region Set OtherAddressPostalCode
				if(f_sysContactItem.OtherAddressPostalCode != null && f_sysContactItem.OtherAddressPostalCode != "")
				{
					ewsContact.OtherAddressPostalCode = f_sysContactItem.OtherAddressPostalCode;
					ewsContact.OtherAddressPostalCode = regEx.Replace(ewsContact.OtherAddressPostalCode, replacement);
				}
				#endregion

				#region Set OtherAddressState
				if(f_sysContactItem.OtherAddressState != null && f_sysContactItem.OtherAddressState != "")
				{
					ewsContact.OtherAddressState = f_sysContactItem.OtherAddressState;
					ewsContact.OtherAddressState = regEx.Replace(ewsContact.OtherAddressState, replacement);
				}
				#endregion

				#region Set OtherAddressStreet
				if(f_sysContactItem.OtherAddressStreet != null && f_sysContactItem.OtherAddressStreet != "")
				{
					ewsContact.OtherAddressStreet = f_sysContactItem.OtherAddressStreet;
					ewsContact.OtherAddressStreet = regEx.Replace(ewsContact.OtherAddressStreet, replacement);
				}
				#endregion

				#region Set OtherFaxNumber
				if(f_sysContactItem.OtherFaxNumber != null && f_sysContactItem.OtherFaxNumber != "")
				{
					ewsContact.OtherFax = f_sysContactItem.OtherFaxNumber;
					ewsContact.OtherFax = regEx.Replace(ewsContact.OtherFax, replacement);
				}
				#endregion

				#region Set OtherTelephoneNumber
				if(f_sysContactItem.OtherTelephoneNumber != null && f_sysContactItem.OtherTelephoneNumber != "")
					ewsContact.OtherPhone = f_sysContactItem.OtherTelephoneNumber;
				#endregion

				#region Set PagerNumber
				if(f_sysContactItem.PagerNumber != null && f_sysContactItem.PagerNumber != "")
					ewsContact.Pager = f_sysContactItem.PagerNumber;
				#endregion

				#region Set FirstName
				// The name, file-as, office and profession sections follow the
				// copy-then-regEx-with-replacement pattern used for the addresses.
				if(f_sysContactItem.FirstName != null && f_sysContactItem.FirstName != "")
				{
					ewsContact.GivenName = f_sysContactItem.FirstName;
					ewsContact.GivenName = regEx.Replace(ewsContact.GivenName, replacement);
				}
				#endregion

				#region Set LastName
				if(f_sysContactItem.LastName != null && f_sysContactItem.LastName != "")
				{
					ewsContact.Surname = f_sysContactItem.LastName;
					ewsContact.Surname = regEx.Replace(ewsContact.Surname, replacement);
				}
				#endregion

				#region Set MiddleName
				if(f_sysContactItem.MiddleName != null && f_sysContactItem.MiddleName != "")
				{
					ewsContact.MiddleName = f_sysContactItem.MiddleName;
					ewsContact.MiddleName = regEx.Replace(ewsContact.MiddleName, replacement);
				}
				#endregion

				#region Set NickName
				if(f_sysContactItem.NickName != null && f_sysContactItem.NickName != "")
				{
					ewsContact.Nickname = f_sysContactItem.NickName;
					ewsContact.Nickname = regEx.Replace(ewsContact.Nickname, replacement);
				}
				#endregion

				#region Set FileAs
				if(f_sysContactItem.FileAs != null && f_sysContactItem.FileAs != "")
				{
					ewsContact.FileAs = f_sysContactItem.FileAs;
					ewsContact.FileAs = regEx.Replace(ewsContact.FileAs, replacement);
				}
				#endregion

				#region Set OfficeLocation
				if(f_sysContactItem.OfficeLocation != null && f_sysContactItem.OfficeLocation != "")
				{
					ewsContact.OfficeLocation = f_sysContactItem.OfficeLocation;
					ewsContact.OfficeLocation = regEx.Replace(ewsContact.OfficeLocation, replacement);
				}
				#endregion

				#region Set Profession
				if(f_sysContactItem.Profession != null && f_sysContactItem.Profession != "")
				{
					ewsContact.Profession = f_sysContactItem.Profession;
					ewsContact.Profession = regEx.Replace(ewsContact.Profession, replacement);
				}
				#endregion

				#region Set RadioTelephoneNumber
				if(f_sysContactItem.RadioTelephoneNumber != null && f_sysContactItem.RadioTelephoneNumber != "")
					ewsContact.RadioPhone = f_sysContactItem.RadioTelephoneNumber;
				#endregion

				#region Set Birthday
				// MinValue and MaxValue both mean no date, so in either case the contact's
				// Birthday is left unset.
				if(f_sysContactItem.Birthday != DateTime.MaxValue && f_sysContactItem.Birthday != DateTime.MinValue)
				{	
					//The gregorian Calendar sets the time to the start of the day instead of end / start (depending on culture)
					//Therefore, the thirdparty api will display the incorrect date, because it will minue the no. hours from today
					if(f_sysContactItem.Birthday.TimeOfDay == DateTime.MinValue.TimeOfDay)
					{
						// Worked case: a value at exactly midnight on day D is stored as midnight
						// on day D+1. A value with any non-zero time, such as 09:30 on day D, is
						// copied unchanged by the else branch.
						ewsContact.Birthday = f_sysContactItem.Birthday;
						ewsContact.Birthday = ewsContact.Birthday.AddDays(1);	
					}
					else
						ewsContact.Birthday = f_sysContactItem.Birthday;
				}
				#endregion

				#region Set Anniversary
				if(f_sysContactItem.Anniversary != DateTime.MaxValue && f_sysContactItem.Anniversary != DateTime.MinValue)
				{	
					//The gregorian Calendar sets the time to the start of the day instead of end / start (depending on culture)
					//Therefore, the thirdparty api will display the incorrect date, because it will minue the no. hours from today
					if(f_sysContactItem.Anniversary.TimeOfDay == DateTime.MinValue.TimeOfDay)
					{
						// This follows the same midnight rule as Birthday: a midnight anniversary
						// moves forward one day, and any other time is kept as is.
						ewsContact.WeddingAnniversary = f_sysContactItem.Anniversary;
						ewsContact.WeddingAnniversary = ewsContact.WeddingAnniversary.AddDays(1);
					}
					else
						ewsContact.WeddingAnniversary = f_sysContactItem.Anniversary;
				}
				#endregion

				#region Set Email1
				// Email1Address is copied as given, while Email2Address and Email3Address below
				// pass through regEx with an empty replacement.
				if(f_sysContactItem.Email1Address != null && f_sysContactItem.Email1Address != "")
				{
					ewsEmailAddress.Address = f_sysContactItem.Email1Address;
					ewsContact.Email1Address = ewsEmailAddress.Address;
				}
				if(f_sysContactItem.Email1DisplayName != null && f_sysContactItem.Email1DisplayName != "")
				{
					// The display name is stored twice: DisplayName after the regEx pass, and
					// DisplayAs exactly as given.
					ewsEmailAddress.Name = f_sysContactItem.Email1DisplayName;
					ewsContact.Email1DisplayName = regEx.Replace(ewsEmailAddress.Name,"");
					ewsContact.Email1DisplayAs = f_sysContactItem.Email1DisplayName;
				}
				// The address type string is passed through unchanged and is set whether or not an
				// address was present.
				if(f_sysContactItem.Email1AddressType != null && f_sysContactItem.Email1AddressType != "")
					ewsContact.Email1Type = f_sysContactItem.Email1AddressType;
				#endregion

				#region Set Email2
				if(f_sysContactItem.Email2Address != null && f_sysContactItem.Email2Address != "")
				{
					ewsEmailAddress.Address = f_sysContactItem.Email2Address;
					ewsContact.Email2Address = regEx.Replace(ewsEmailAddress.Address,"");
				}
				if(f_sysContactItem.Email2DisplayName != null && f_sysContactItem.Email2DisplayName != "")
				{
					ewsEmailAddress.Name = f_sysContactItem.Email2DisplayName;
					ewsContact.Email2DisplayName = regEx.Replace(ewsEmailAddress.Name,"");
					ewsContact.Email2DisplayAs = f_sysContactItem.Email2DisplayName;
				}
				if(f_sysContactItem.Email2AddressType != null && f_sysContactItem.Email2AddressType != "")
					ewsContact.Email2Type = f_sysContactItem.Email2AddressType;
				#endregion

				#region Set Email3
				if(f_sysContactItem.Email3Address != null && f_sysContactItem.Email3Address != "")
				{
					ewsEmailAddress.Address = f_sysContactItem.Email3Address;
					ewsContact.Email3Address = regEx.Replace(ewsEmailAddress.Address,"");
				}
				if(f_sysContactItem.Email3DisplayName != null && f_sysContactItem.Email3DisplayName != "")
				{
					ewsEmailAddress.Name = f_sysContactItem.Email3DisplayName;
					ewsContact.Email3DisplayName = regEx.Replace(ewsEmailAddress.Name,"");
					ewsContact.Email3DisplayAs = f_sysContactItem.Email3DisplayName;
				}
				if(f_sysContactItem.Email3AddressType != null && f_sysContactItem.Email3AddressType != "")
					ewsContact.Email3Type = f_sysContactItem.Email3AddressType;
				#endregion

				#region Set AssistantName
				if(f_sysContactItem.AssistantName != null && f_sysContactItem.AssistantName != "")
				{
					// The assistant name reuses the scratch object's Name and overwrites any
					// display name left there. Those display names were already copied into the
					// contact, so nothing is lost.
					ewsEmailAddress.Name = f_sysContactItem.AssistantName;
					ewsContact.AssistantName = regEx.Replace(ewsEmailAddress.Name, "");
				}
				#endregion

				#region Set AssistantTelephoneNumber
				if(f_sysContactItem.AssistantTelephoneNumber != null && f_sysContactItem.AssistantTelephoneNumber != "")
					ewsContact.AssistantPhone = f_sysContactItem.AssistantTelephoneNumber;
				#endregion

				#region Set Children
				// Children is one string and is added as a single entry, with no splitting as done
				// for Categories.
				if(f_sysContactItem.Children != null && f_sysContactItem.Children != "")
					ewsContact.Children.Add(f_sysContactItem.Children);
				#endregion

				#region Set SelectedMailingAddress
				// Mailing address codes map as 0 None, 1 Business and 2 Home. Every other value,
				// negative ones included, selects Other.
				switch(f_sysContactItem.SelectedMailingAddress)
				{
					case 0:
						ewsContact.SelectedMailingAddress = Independentsoft.Exchange.SelectedMailingAddress.None;
						break;
					case 1:
						ewsContact.SelectedMailingAddress = Independentsoft.Exchange.SelectedMailingAddress.Business;
						break;
					case 2:
						ewsContact.SelectedMailingAddress = Independentsoft.Exchange.SelectedMailingAddress.Home;
						break;
					default:
						ewsContact.SelectedMailingAddress = Independentsoft.Exchange.SelectedMailingAddress.Other;
						break;
				}
				#endregion

				#region Set Suffix
				// The suffix is stored in the Generation property, copied as given.
				if(!string.IsNullOrEmpty(f_sysContactItem.Suffix))
					ewsContact.Generation = f_sysContactItem.Suffix;
				#endregion

				#region Set PagerNumber
				if(!string.IsNullOrEmpty(f_sysContactItem.PagerNumber))
					ewsContact.Pager = f_sysContactItem.PagerNumber;
				#endregion

				#region Set Gender
				// Only codes 0, 1 and 2 are mapped. Any other gender code leaves the property at
				// whatever a new Contact holds by default.
				switch (f_sysContactItem.Gender)
				{
					case 0:
						ewsContact.Gender = Independentsoft.Exchange.Gender.NotSpecified;
						break;
					case 1:
						ewsContact.Gender = Independentsoft.Exchange.Gender.Male;
						break;
					case 2:
						ewsContact.Gender = Independentsoft.Exchange.Gender.Female;
						break;
				}
				#endregion

				#region Set MobileTelephoneNumber
				if(f_sysContactItem.MobileTelephoneNumber != null && f_sysContactItem.MobileTelephoneNumber != "")
					ewsContact.MobilePhone = f_sysContactItem.MobileTelephoneNumber;
				#endregion

				#region Set PrimaryTelephoneNumber
				if(f_sysContactItem.PrimaryTelephoneNumber != null && f_sysContactItem.PrimaryTelephoneNumber != "")
					ewsContact.PrimaryPhone = f_sysContactItem.PrimaryTelephoneNumber;
				#endregion

				#region Set Sensitivity
				// Codes 0 to 3 map to Normal, Private, Confidential and Personal. Any other code
				// leaves Sensitivity unset.
				switch(f_sysContactItem.Sensitivity)
				{
					case 0:
						ewsContact.Sensitivity = Sensitivity.Normal;
						break;
					case 1:
						ewsContact.Sensitivity = Independentsoft.Exchange.Sensitivity.Private;
						break;
					case 2:
						ewsContact.Sensitivity = Independentsoft.Exchange.Sensitivity.Confidential;
						break;
					case 3:
						ewsContact.Sensitivity = Independentsoft.Exchange.Sensitivity.Personal;
						break;
				}
				#endregion

				#region Set Title
				// Title, subject and spouse follow the copy-then-regEx-with-replacement pattern.
				if(f_sysContactItem.Title != null && f_sysContactItem.Title != "")
				{
					ewsContact.Title = f_sysContactItem.Title;
					ewsContact.Title = regEx.Replace(ewsContact.Title, replacement);
				}
				#endregion

				#region Set Subject
				if(f_sysContactItem.Subject != null && f_sysContactItem.Subject != "")
				{
					ewsContact.Subject = f_sysContactItem.Subject;
					ewsContact.Subject = regEx.Replace(ewsContact.Subject, replacement);
				}
				#endregion

				#region Set Spouse
				if(f_sysContactItem.Spouse != null && f_sysContactItem.Spouse != "")
				{
					ewsContact.SpouseName = f_sysContactItem.Spouse;
					ewsContact.SpouseName = regEx.Replace(ewsContact.SpouseName, replacement);
				}
				#endregion

				#region Set WebPage
				// WebPage also writes BusinessHomePage, and it runs after the BusinessHomePage
				// section. So whenever WebPage is non-empty, its result replaces the earlier
				// value, including null for an invalid URL. The cleaned text is written back into
				// the source item's WebPage field.
				if(f_sysContactItem.WebPage != null && f_sysContactItem.WebPage != "")
				{
					if(f_sysContactItem.WebPage.Contains(" "))
						f_sysContactItem.WebPage = f_sysContactItem.WebPage.Replace(" ","");

					f_sysContactItem.WebPage = regEx.Replace(f_sysContactItem.WebPage, replacement);
					Uri result = null;
					if(!Uri.TryCreate(f_sysContactItem.WebPage, UriKind.Absolute, out result)||(null == result))
					{
						// Unlike the business home page, the value logged here is the cleaned one,
						// because the source field has already been overwritten.
						m_objLogFile.LogError("EwsEngine","convertContactItemToEwsContact","URL is not valid : " +f_sysContactItem.WebPage);
						result = null;
						ewsContact.BusinessHomePage = null;
					}
					else
						ewsContact.BusinessHomePage = f_sysContactItem.WebPage;

					// A valid URL goes through regEx with replacement a second time here.
					if(ewsContact.BusinessHomePage != null && ewsContact.BusinessHomePage != "")
						ewsContact.BusinessHomePage = regEx.Replace(ewsContact.BusinessHomePage, replacement);
				}
				#endregion

				#region Set Flag
				// A status is set only for positive codes: 1 Complete, 2 Marked, and 3 or higher
				// NotFlagged. A zero or negative code leaves the flag's status at its default.
				if(f_sysContactItem.FlagStatus > 0)
				{
					switch(f_sysContactItem.FlagStatus)
					{
						case 1 :
							ewsFlag.Status = Independentsoft.Exchange.FlagStatus.Complete;
							break;
						case 2 :
							ewsFlag.Status = Independentsoft.Exchange.FlagStatus.Marked;
							break;
						default :
							ewsFlag.Status = Independentsoft.Exchange.FlagStatus.NotFlagged;
							break;
					}
				}

				// A due date counts only when it is later than MinValue.
				if(f_sysContactItem.FlagDueBy > DateTime.MinValue)
					ewsFlag.DueDate = f_sysContactItem.FlagDueBy;
				// The flag is attached when either part is present. For example, status 0 with a
				// due date gives a flag that carries just the due date.
				if(f_sysContactItem.FlagStatus > 0 || f_sysContactItem.FlagDueBy > DateTime.MinValue)
					ewsContact.Flag = ewsFlag;
				#endregion
			}
			catch (Exception ex)
			{
				// The message and the stack trace are logged as two entries, and no exception
				// reaches the caller. The contact returned below holds every field set before the
				// failure.
				m_objLogFile.LogError("EwsEngine", "convertContactItemToEwsContact", ex.Message);
				m_objLogFile.LogError("EwsEngine", "convertContactItemToEwsContact", ex.StackTrace);
			}
			finally
			{
				// This only clears local references. The contact being returned keeps its flag.
				if(ewsEmailAddress != null)
					ewsEmailAddress = null;
				if(ewsFlag != null)
					ewsFlag = null;
			}
			// This is reached on success and after a caught exception alike, so the result may be
			// complete or only partly filled.
			return ewsContact;
		}	

	}



}
