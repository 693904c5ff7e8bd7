/*
 * Holds one contact as a plain serializable data object that derives from GenericMessageItem and
 * can be passed to a writer through CreateParams.objGenericMsgItem. Every property only reads or
 * writes its own private backing field, with no checks, conversions or links between fields.
 * Nothing is computed: a composite address, FileAs or the mailing address choice must be filled in
 * by whoever builds the item. Unset strings are null, unset dates are DateTime.MinValue, and unset
 * numbers are 0. The item therefore has no required order of calls, and it holds whatever values
 * it was given.
 */
using System;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A contact.
    /// </summary>
    [System.Serializable()]
    public class ContactItem : GenericMessageItem
    {
        #region Variables

        /// <summary>
        /// Backing field of FoldePath, spelled like that property. Because the class is marked
        /// Serializable, formatters that write fields by name depend on these field names, so
        /// renaming or removing a field changes the serialized form.
        /// </summary>
        private string m_strFoldePath;
        /// <summary>
        /// Backing field of Contact_ID. It stays null until a caller assigns an id.
        /// </summary>
        private GenericItemID m_objContact_ID;
        /// <summary>
        /// Assistant name and number are separate strings, and neither is checked against the
        /// other.
        /// </summary>
        private string m_strAssistantName;
        private string m_strAssistantTelephoneNumber;
        private string m_strBusiness2TelephoneNumber;
        /// <summary>
        /// The whole business address is kept apart from its city, country, postal code, state and
        /// street parts below. Setting one does not fill in or update the others.
        /// </summary>
        private string m_strBusinessAddress;
        private string m_strBusinessAddressCity;
        private string m_strBusinessAddressCountry;
        private string m_strBusinessAddressPostalCode;
        private string m_strBusinessAddressState;
        private string m_strBusinessAddressStreet;
        /// <summary>
        /// Each fax, telephone and web field is free text with no format check. An empty string and
        /// null are both stored as given.
        /// </summary>
        private string m_strBusinessFaxNumber;
        private string m_strBusinessHomePage;
        private string m_strBusinessTelephoneNumber;
        private string m_strCallbackTelephoneNumber;
        private string m_strCarTelephoneNumber;
        /// <summary>
        /// Children and Companies are single strings, not lists. Any separator inside them is
        /// whatever the caller used.
        /// </summary>
        private string m_strChildren;
        private string m_strCompanies;
        private string m_strCompanyName;
        private string m_strDepartment;
        /// <summary>
        /// Three e-mail slots follow, each with an address, an address type and a display name. The
        /// slots are independent, so filling slot 2 while slot 1 is empty is stored as it is.
        /// </summary>
        private string m_strEmail1Address;
        private string m_strEmail1AddressType;
        private string m_strEmail1DisplayName;
        private string m_strEmail2Address;
        private string m_strEmail2AddressType;
        private string m_strEmail2DisplayName;
        private string m_strEmail3Address;
        private string m_strEmail3AddressType;
        private string m_strEmail3DisplayName;
        /// <summary>
        /// FileAs is not built from FirstName, MiddleName or LastName. It stays null unless it is
        /// set directly.
        /// </summary>
        private string m_strFileAs;
        private string m_strFirstName;
        private string m_strHome2TelephoneNumber;
        /// <summary>
        /// Home address group; like the business group, the whole address and its parts are stored
        /// separately.
        /// </summary>
        private string m_strHomeAddress;
        private string m_strHomeAddressCity;
        private string m_strHomeAddressCountry;
        private string m_strHomeAddressPostalCode;
        private string m_strHomeAddressState;
        private string m_strHomeAddressStreet;
        private string m_strHomeFaxNumber;
        private string m_strHomeTelephoneNumber;
        /// <summary>
        /// Backing field of IMAddress, stored without any parsing.
        /// </summary>
        private string m_strIMAddress;
        private string m_strJobTitle;
        private string m_strLastName;
        private string m_strManagerName;
        private string m_strMiddleName;
        private string m_strMobileTelephoneNumber;
        private string m_strNickName;
        private string m_strOfficeLocation;
        /// <summary>
        /// Other address group, the third of the three address groups that SelectedMailingAddress
        /// can point at.
        /// </summary>
        private string m_strOtherAddress;
        private string m_strOtherAddressCity;
        private string m_strOtherAddressCountry;
        private string m_strOtherAddressPostalCode;
        private string m_strOtherAddressState;
        private string m_strOtherAddressStreet;
        private string m_strOtherFaxNumber;
        private string m_strOtherTelephoneNumber;
        private string m_strPagerNumber;
        /// <summary>
        /// The primary number is its own field and is not copied from any of the other telephone
        /// numbers.
        /// </summary>
        private string m_strPrimaryTelephoneNumber;
        private string m_strProfession;
        private string m_strRadioTelephoneNumber;
        private string m_strSpouse;
        private string m_strSuffix;
        private string m_strTitle;
        private string m_strWebPage;
        /// <summary>
        /// DateTime is a value type, so an unset birthday or anniversary reads as DateTime.MinValue
        /// rather than null. Callers cannot tell "not given" apart from that value.
        /// </summary>
        private DateTime m_dtBirthday;
        private DateTime m_dtAnniversary;
        /// <summary>
        /// Backing field of Gender. Its default 0 matches the "not given" value in the property
        /// comment.
        /// </summary>
        private int m_intGender;
        /// <summary>
        /// Backing field of SelectedMailingAddress. Its default 0 matches "none", so a new contact
        /// has no chosen mailing address.
        /// </summary>
        private int m_intSelectedMailingAddress;

        #endregion

        #region Properties

        /// <summary>
        /// Path of the source folder
        /// </summary>
        public string FoldePath
        {
            // Use FoldePath, not FolderPath, for contacts: AppointmentItem and DistListItem name
            // this property FolderPath, so code that reads the folder per item kind needs this
            // spelling here.
            get { return m_strFoldePath; }
            set { m_strFoldePath = value; }
        }
        /// <summary>
        /// Id of the item and its folder
        /// </summary>
        public GenericItemID Contact_ID
        {
            // Returns whatever object was last assigned, or null when none was.
            get { return m_objContact_ID; }
            set { m_objContact_ID = value; }
        }
        /// <summary>
        /// Assistant name
        /// </summary>
        public string AssistantName
        {
            get { return m_strAssistantName; }
            set { m_strAssistantName = value; }
        }
        /// <summary>
        /// Assistant telephone number
        /// </summary>
        public string AssistantTelephoneNumber
        {
            get { return m_strAssistantTelephoneNumber; }
            set { m_strAssistantTelephoneNumber = value; }
        }
        /// <summary>
        /// Business2 telephone number
        /// </summary>
        public string Business2TelephoneNumber
        {
            get { return m_strBusiness2TelephoneNumber; }
            set { m_strBusiness2TelephoneNumber = value; }
        }
        /// <summary>
        /// Business address
        /// </summary>
        public string BusinessAddress
        {
            // Reading this does not assemble the parts. For example, a contact with only
            // BusinessAddressCity set returns null here.
            get { return m_strBusinessAddress; }
            set { m_strBusinessAddress = value; }
        }
        /// <summary>
        /// Business address city
        /// </summary>
        public string BusinessAddressCity
        {
            get { return m_strBusinessAddressCity; }
            set { m_strBusinessAddressCity = value; }
        }
        /// <summary>
        /// Business address country
        /// </summary>
        public string BusinessAddressCountry
        {
            get { return m_strBusinessAddressCountry; }
            set { m_strBusinessAddressCountry = value; }
        }
        /// <summary>
        /// Business address postal code
        /// </summary>
        public string BusinessAddressPostalCode
        {
            get { return m_strBusinessAddressPostalCode; }
            set { m_strBusinessAddressPostalCode = value; }
        }
        /// <summary>
        /// Business address state
        /// </summary>
        public string BusinessAddressState
        {
            get { return m_strBusinessAddressState; }
            set { m_strBusinessAddressState = value; }
        }
        /// <summary>
        /// Business address street
        /// </summary>
        public string BusinessAddressStreet
        {
            // Setting the street does not rewrite BusinessAddress, so both must be kept in line by
            // the caller.
            get { return m_strBusinessAddressStreet; }
            set { m_strBusinessAddressStreet = value; }
        }
        /// <summary>
        /// Business fax number
        /// </summary>
        public string BusinessFaxNumber
        {
            get { return m_strBusinessFaxNumber; }
            set { m_strBusinessFaxNumber = value; }
        }
        /// <summary>
        /// Business home page
        /// </summary>
        public string BusinessHomePage
        {
            get { return m_strBusinessHomePage; }
            set { m_strBusinessHomePage = value; }
        }
        /// <summary>
        /// Business telephone number
        /// </summary>
        public string BusinessTelephoneNumber
        {
            get { return m_strBusinessTelephoneNumber; }
            set { m_strBusinessTelephoneNumber = value; }
        }
        /// <summary>
        /// Callback telephone number
        /// </summary>
        public string CallbackTelephoneNumber
        {
            get { return m_strCallbackTelephoneNumber; }
            set { m_strCallbackTelephoneNumber = value; }
        }
        /// <summary>
        /// Car telephone number
        /// </summary>
        public string CarTelephoneNumber
        {
            get { return m_strCarTelephoneNumber; }
            set { m_strCarTelephoneNumber = value; }
        }
        /// <summary>
        /// Children
        /// </summary>
        public string Children
        {
            get { return m_strChildren; }
            set { m_strChildren = value; }
        }
        /// <summary>
        /// Companies
        /// </summary>
        public string Companies
        {
            get { return m_strCompanies; }
            set { m_strCompanies = value; }
        }
        /// <summary>
        /// Company name
        /// </summary>
        public string CompanyName
        {
            get { return m_strCompanyName; }
            set { m_strCompanyName = value; }
        }
        /// <summary>
        /// Department
        /// </summary>
        public string Department
        {
            get { return m_strDepartment; }
            set { m_strDepartment = value; }
        }
        /// <summary>
        /// Email1 address
        /// </summary>
        public string Email1Address
        {
            // No address format is checked, so any string, including an empty one, is kept.
            get { return m_strEmail1Address; }
            set { m_strEmail1Address = value; }
        }
        /// <summary>
        /// Email1 address type
        /// </summary>
        public string Email1AddressType
        {
            // The type belongs to the Email1 slot only. Changing Email1Address leaves it as it
            // was.
            get { return m_strEmail1AddressType; }
            set { m_strEmail1AddressType = value; }
        }
        /// <summary>
        /// Email1 display name
        /// </summary>
        public string Email1DisplayName
        {
            get { return m_strEmail1DisplayName; }
            set { m_strEmail1DisplayName = value; }
        }
        /// <summary>
        /// Email2 address
        /// </summary>
        public string Email2Address
        {
            get { return m_strEmail2Address; }
            set { m_strEmail2Address = value; }
        }
        /// <summary>
        /// Email2 address type
        /// </summary>
        public string Email2AddressType
        {
            get { return m_strEmail2AddressType; }
            set { m_strEmail2AddressType = value; }
        }
        /// <summary>
        /// Email2 display name
        /// </summary>
        public string Email2DisplayName
        {
            get { return m_strEmail2DisplayName; }
            set { m_strEmail2DisplayName = value; }
        }
        /// <summary>
        /// Email3 address
        /// </summary>
        public string Email3Address
        {
            get { return m_strEmail3Address; }
            set { m_strEmail3Address = value; }
        }
        /// <summary>
        /// Email3 address type
        /// </summary>
        public string Email3AddressType
        {
            get { return m_strEmail3AddressType; }
            set { m_strEmail3AddressType = value; }
        }
        /// <summary>
        /// Email3 display name
        /// </summary>
        public string Email3DisplayName
        {
            get { return m_strEmail3DisplayName; }
            set { m_strEmail3DisplayName = value; }
        }
        /// <summary>
        /// File as
        /// </summary>
        public string FileAs
        {
            // Returns null for a contact built only from name parts, because nothing derives it.
            get { return m_strFileAs; }
            set { m_strFileAs = value; }
        }
        /// <summary>
        /// First name
        /// </summary>
        public string FirstName
        {
            get { return m_strFirstName; }
            set { m_strFirstName = value; }
        }
        /// <summary>
        /// Home2 telephone number
        /// </summary>
        public string Home2TelephoneNumber
        {
            get { return m_strHome2TelephoneNumber; }
            set { m_strHome2TelephoneNumber = value; }
        }
        /// <summary>
        /// Home address
        /// </summary>
        public string HomeAddress
        {
            get { return m_strHomeAddress; }
            set { m_strHomeAddress = value; }
        }
        /// <summary>
        /// Home address city
        /// </summary>
        public string HomeAddressCity
        {
            get { return m_strHomeAddressCity; }
            set { m_strHomeAddressCity = value; }
        }
        /// <summary>
        /// Home address country
        /// </summary>
        public string HomeAddressCountry
        {
            get { return m_strHomeAddressCountry; }
            set { m_strHomeAddressCountry = value; }
        }
        /// <summary>
        /// Home address postal code
        /// </summary>
        public string HomeAddressPostalCode
        {
            get { return m_strHomeAddressPostalCode; }
            set { m_strHomeAddressPostalCode = value; }
        }
        /// <summary>
        /// Home address state
        /// </summary>
        public string HomeAddressState
        {
            get { return m_strHomeAddressState; }
            set { m_strHomeAddressState = value; }
        }
        /// <summary>
        /// Home address street
        /// </summary>
        public string HomeAddressStreet
        {
            get { return m_strHomeAddressStreet; }
            set { m_strHomeAddressStreet = value; }
        }
        /// <summary>
        /// Home fax number
        /// </summary>
        public string HomeFaxNumber
        {
            get { return m_strHomeFaxNumber; }
            set { m_strHomeFaxNumber = value; }
        }
        /// <summary>
        /// Home telephone number
        /// </summary>
        public string HomeTelephoneNumber
        {
            get { return m_strHomeTelephoneNumber; }
            set { m_strHomeTelephoneNumber = value; }
        }
        /// <summary>
        /// Imaddress
        /// </summary>
        public string IMAddress
        {
            get { return m_strIMAddress; }
            set { m_strIMAddress = value; }
        }
        /// <summary>
        /// Job title
        /// </summary>
        public string JobTitle
        {
            get { return m_strJobTitle; }
            set { m_strJobTitle = value; }
        }
        /// <summary>
        /// Last name
        /// </summary>
        public string LastName
        {
            get { return m_strLastName; }
            set { m_strLastName = value; }
        }
        /// <summary>
        /// Manager name
        /// </summary>
        public string ManagerName
        {
            get { return m_strManagerName; }
            set { m_strManagerName = value; }
        }
        /// <summary>
        /// Middle name
        /// </summary>
        public string MiddleName
        {
            get { return m_strMiddleName; }
            set { m_strMiddleName = value; }
        }
        /// <summary>
        /// Mobile telephone number
        /// </summary>
        public string MobileTelephoneNumber
        {
            get { return m_strMobileTelephoneNumber; }
            set { m_strMobileTelephoneNumber = value; }
        }
        /// <summary>
        /// Nick name
        /// </summary>
        public string NickName
        {
            get { return m_strNickName; }
            set { m_strNickName = value; }
        }
        /// <summary>
        /// Office location
        /// </summary>
        public string OfficeLocation
        {
            get { return m_strOfficeLocation; }
            set { m_strOfficeLocation = value; }
        }
        /// <summary>
        /// Other address
        /// </summary>
        public string OtherAddress
        {
            get { return m_strOtherAddress; }
            set { m_strOtherAddress = value; }
        }
        /// <summary>
        /// Other address city
        /// </summary>
        public string OtherAddressCity
        {
            get { return m_strOtherAddressCity; }
            set { m_strOtherAddressCity = value; }
        }
        /// <summary>
        /// Other address country
        /// </summary>
        public string OtherAddressCountry
        {
            get { return m_strOtherAddressCountry; }
            set { m_strOtherAddressCountry = value; }
        }
        /// <summary>
        /// Other address postal code
        /// </summary>
        public string OtherAddressPostalCode
        {
            get { return m_strOtherAddressPostalCode; }
            set { m_strOtherAddressPostalCode = value; }
        }
        /// <summary>
        /// Other address state
        /// </summary>
        public string OtherAddressState
        {
            get { return m_strOtherAddressState; }
            set { m_strOtherAddressState = value; }
        }
        /// <summary>
        /// Other address street
        /// </summary>
        public string OtherAddressStreet
        {
            get { return m_strOtherAddressStreet; }
            set { m_strOtherAddressStreet = value; }
        }
        /// <summary>
        /// Other fax number
        /// </summary>
        public string OtherFaxNumber
        {
            get { return m_strOtherFaxNumber; }
            set { m_strOtherFaxNumber = value; }
        }
        /// <summary>
        /// Other telephone number
        /// </summary>
        public string OtherTelephoneNumber
        {
            get { return m_strOtherTelephoneNumber; }
            set { m_strOtherTelephoneNumber = value; }
        }
        /// <summary>
        /// Pager number
        /// </summary>
        public string PagerNumber
        {
            get { return m_strPagerNumber; }
            set { m_strPagerNumber = value; }
        }
        /// <summary>
        /// Primary telephone number
        /// </summary>
        public string PrimaryTelephoneNumber
        {
            // This number is stored on its own. Setting MobileTelephoneNumber, for example, leaves
            // it unchanged.
            get { return m_strPrimaryTelephoneNumber; }
            set { m_strPrimaryTelephoneNumber = value; }
        }
        /// <summary>
        /// Profession
        /// </summary>
        public string Profession
        {
            get { return m_strProfession; }
            set { m_strProfession = value; }
        }
        /// <summary>
        /// Radio telephone number
        /// </summary>
        public string RadioTelephoneNumber
        {
            get { return m_strRadioTelephoneNumber; }
            set { m_strRadioTelephoneNumber = value; }
        }
        /// <summary>
        /// Spouse
        /// </summary>
        public string Spouse
        {
            get { return m_strSpouse; }
            set { m_strSpouse = value; }
        }
        /// <summary>
        /// Suffix
        /// </summary>
        public string Suffix
        {
            get { return m_strSuffix; }
            set { m_strSuffix = value; }
        }
        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get { return m_strTitle; }
            set { m_strTitle = value; }
        }
        /// <summary>
        /// Web page
        /// </summary>
        public string WebPage
        {
            get { return m_strWebPage; }
            set { m_strWebPage = value; }
        }
        /// <summary>
        /// Birthday
        /// </summary>
        public DateTime Birthday
        {
            // Returns DateTime.MinValue when no birthday was set.
            get { return m_dtBirthday; }
            set { m_dtBirthday = value; }
        }
        /// <summary>
        /// Wedding anniversary
        /// </summary>
        public DateTime Anniversary
        {
            // Like Birthday, this reads as DateTime.MinValue when unset.
            get { return m_dtAnniversary; }
            set { m_dtAnniversary = value; }
        }
        /// <summary>
        /// 0 not given, 1 male, 2 female
        /// </summary>
        public int Gender
        {
            // Any int is accepted. A value such as 7 is stored and returned unchanged, even though
            // only 0, 1 and 2 have a meaning in the property comment.
            get { return m_intGender; }
            set { m_intGender = value; }
        }
        /// <summary>
        /// 0 none, 1 business, 2 home, 3 other
        /// </summary>
        public int SelectedMailingAddress
        {
            // The value only names a group, for example 2 for the home fields. It does not copy
            // that group into any other field, and values outside 0 to 3 are stored without a
            // check.
            get { return m_intSelectedMailingAddress; }
            set { m_intSelectedMailingAddress = value; }
        }

        #endregion
    }
}
