/*
 * Store settings that a client reads and writes, held as one flat ConfigModel with nested
 * marketing and e-menu sections. The marketing section is a tree of small classes whose
 * constructors create their children, so a ConfigMarketingModel built with new can be walked down
 * to its message texts without null checks. ConfigModel and Emenu have no constructors, so a new
 * ConfigModel starts with false flags, zero numbers and null strings and sections. The classes
 * only hold data: nothing here checks ranges, formats or whether settings conflict.
 */
using System;
using System.ComponentModel;
using Selroro.Server.Domain.Enum.Level;
using ServiceStack.DataAnnotations;

namespace Selroro.Server.Domain.Models
{
    /// <summary>
    /// Settings for credit earned on purchases. There is no constructor, so an unset instance has
    /// false flags and a zero rate and threshold.
    /// </summary>
    public class ConfigMarketingCreditModel
    {
        public bool sms_notification { get; set; }
        public decimal above_invoice_amount { get; set; }
        public decimal conversion_rate { get; set; }
        public bool inclusive_service_charge { get; set; }
        public bool inclusive_tax { get; set; }
    }

    /// <summary>
    /// Groups the point, credit, notification, after-registration and birthday settings. The
    /// constructor fills every one, so code holding a new instance can read its fields at once.
    /// </summary>
    public class ConfigMarketingModel
    {
        public ConfigMarketingPointModel point { get; set; }
        public ConfigMarketingCreditModel credit { get; set; }
        public ConfigMarketingNotificationModel notification { get; set; }

        public AfterRegistration after_registration { get; set; }
        public OnBirthday on_birthday { get; set; }

        /// <summary>
        /// Each child is created on its own and none refers to another, so the order of these
        /// assignments does not matter. A serializer that sets properties after construction can
        /// still replace any of them.
        /// </summary>
        public ConfigMarketingModel()
        {
            point = new ConfigMarketingPointModel();
            credit = new ConfigMarketingCreditModel();
            notification = new ConfigMarketingNotificationModel();
	        after_registration = new AfterRegistration();
	        on_birthday = new OnBirthday();
        }
    }

	/// <summary>
	/// Same shape as AfterRegistration but a separate type, so a change to one class does not carry
	/// over to the other.
	/// </summary>
	public class OnBirthday
	{
		public bool enable { get; set; }
		public bool sms_notification { get; set; }
		/// <summary>
		/// Created in the constructor, so en and cn can be read at once, though both start null.
		/// </summary>
		public SmsNotificationMessage sms_notification_msg { get; set; }
		/// <summary>
		/// Starts as an empty list, so a new instance grants no coupons until entries are added.
		/// </summary>
		public System.Collections.Generic.List<PurchaseCoupon> purchase_coupons { get; set; }

		public OnBirthday()
		{
			sms_notification_msg = new SmsNotificationMessage();
			purchase_coupons = new System.Collections.Generic.List<PurchaseCoupon>();
		}
	}

	/// <summary>
	/// Settings with the same fields as OnBirthday: an enable flag, an SMS flag with its text, and
	/// coupons to grant.
	/// </summary>
	public class AfterRegistration
	{
		public bool enable { get; set; }
		public bool sms_notification { get; set; }
		public SmsNotificationMessage sms_notification_msg { get; set; }
		public System.Collections.Generic.List<PurchaseCoupon> purchase_coupons { get; set; }

		public AfterRegistration()
		{
			sms_notification_msg = new SmsNotificationMessage();
			purchase_coupons = new System.Collections.Generic.List<PurchaseCoupon>();
		}
	}

	/// <summary>
	/// One coupon grant: which coupon and how many. Both default to 0, and no range is enforced
	/// here.
	/// </summary>
	public class PurchaseCoupon
	{
		public int coupon_id { get; set; }
		public int quantity { get; set; }
	}

	/// <summary>
	/// Message text per language. The property names match the "en" and "cn" codes noted on
	/// ConfigModel.Language.
	/// </summary>
	public class SmsNotificationMessage
	{
		public string en { get; set; }
		public string cn { get; set; }
	}

    /// <summary>
    /// The constructor creates msg, so the message texts can be reached from a fresh instance.
    /// </summary>
    public class ConfigMarketingNotificationModel
    {
        public bool sms { get; set; }
        public ConfigMarketingNotificationMsgModel msg { get; set; }

        public ConfigMarketingNotificationModel()
        {
            this.msg = new ConfigMarketingNotificationMsgModel();
        }
    }

    /// <summary>
    /// Has the same two strings as SmsNotificationMessage but is a different type, so moving values
    /// between them needs an explicit mapping.
    /// </summary>
    public class ConfigMarketingNotificationMsgModel
    {
        public string en { get; set; }
        public string cn { get; set; }
    }

    /// <summary>
    /// Point settings. Unlike ConfigMarketingCreditModel, there is no above_invoice_amount
    /// threshold here.
    /// </summary>
    public class ConfigMarketingPointModel
    {
        public bool sms_notification { get; set; }
        public decimal conversion_rate { get; set; }
        public bool inclusive_service_charge { get; set; }
        public bool inclusive_tax { get; set; }
        public ConfigMarketingPointSmsNotificationMsg sms_notification_msg { get; set; }

        public ConfigMarketingPointModel()
        {
            // Ensures the SMS text holder exists, so callers can set en or cn straight away.
            this.sms_notification_msg = new ConfigMarketingPointSmsNotificationMsg();
        }
    }

    public class ConfigMarketingPointSmsNotificationMsg
    {
        public string en { get; set; }
        public string cn { get; set; }
    }

    /// <summary>
    /// With no constructor, marketing and emenu are null on a new instance, as are all string
    /// settings. Bools start false, and ints and decimals start at 0.
    /// </summary>
    public class ConfigModel
    {
        //Language
        public string Language { get; set; } //e.g. "en" -> English, "cn" -> Chinese

        //IT Takeaway -> 2014-08-26
        public bool takeaway { get; set; }

        //Store Customization Variant
        public int variant { get; set; }

        //X861 (width 384)(0) -> Font Size 1: Width 32 Char Size 12, Font Size 2: Width 21 Char Size 18
        //X860 (width 420) -> Font Size 1: Width 35 Char Size 12, Font Size 2: Width 23 Char Size 18
        //X892 (width 560) -> Font Size 1: Width 48 Char Size 12, Font Size 2: Width 30 Char Size 18
        //X893 (width 640)(1) -> Font Size 1: Width 48 Char Size 13, Font Size 2: Width 35 Char Size 18
        //X893 (width 500)(2) -> Font Size 1: Width 48 Char Size 13, Font Size 2: Width 23 Char Size 22
        //POS58 (width 384) -> Font Size 1: Width 32 Char Size 12, Font Size 2: Width 21 Char Size 18
        //POS80 (width 550) -> Font Size 1: Width 46 Char Size 12, Font Size 2: Width 30 Char Size 18
        // *Let say 1 Chinese = 1.x char

        //Customer Display
        public bool customer_display_pole { get; set; } //easy to install and no power and no setting required. easy to use.
        public bool customer_display_lcd { get; set; } //need to install with power for usb but no setting required.

        //Controller
        public bool till_control { get; set; }

        public bool till_slip { get; set; }

        //Currency Symbol
        public string currency_symbol { get; set; }

        //Shift
        public bool shift_end_with_open_tables { get; set; }

        //Table Map
        public bool print_qr_to_open_table { get; set; }

        //Item
        public int item_display_size { get; set; }

        /// <summary>
        /// The existing note says this is for the retail POS client. Nothing in this class limits
        /// the flag to that client.
        /// </summary>
        public bool item_image_display { get; set; } //for POS-Client Retail

        //Report
        public bool report_itemized_consolidated { get; set; }
        /// <summary>
        /// This is a string while report_itemized_consolidated is a bool, so the two cannot be
        /// treated as a pair of flags.
        /// </summary>
        public string report_itemized_seperated { get; set; }
        public bool report_itemized_use_alias { get; set; }

        public bool report_shift_itemized { get; set; }

        /// <summary>
        /// The report start and end are kept as strings, not DateTime, so any parsing and format
        /// checks happen in the code that reads them.
        /// </summary>
        public string report_datetime_start { get; set; }

        public string report_datetime_end { get; set; }

        /// <summary>
        /// Plain int with no range enforced. It starts at 0 when unset, like the receipt, order and
        /// kitchen print-time fields.
        /// </summary>
        public int report_shift_print_time { get; set; }

        public bool report_shift_disable { get; set; }

        public bool report_shift_topup_sales_report { get; set; }

        public bool report_email { get; set; }

        //Receipt (Checkout)
        public bool receipt_print { get; set; }

        public bool receipt_print_notification { get; set; }

        /// <summary>
        /// DefaultValue only adds metadata. It does not assign the value, so the property still
        /// starts null until set.
        /// </summary>
        [DefaultValue("")]
        public string receipt_name_type { get; set; }

        public string receipt_format { get; set; }

        public bool receipt_nonprice_item { get; set; }

        public bool receipt_modifier_newline { get; set; }

        public bool receipt_modifier_removal { get; set; }

		public string receipt_footer_message { get; set; }

		public string receipt_footer_image { get; set; }

        public int receipt_print_time { get; set; }

        public bool receipt_customer_signature { get; set; }

        public bool receipt_qrcode { get; set; }

        //Font
        //- Thermal Printer Font - Default, SimSun, SimHei, SimKai, SimLi, SimYou
        public string receipt_font { get; set; }

        /// <summary>
        /// A decimal that starts at 0 when unset, as do kitchen_font_size_ratio and
        /// order_slip_font_size_ratio. Any code that scales by it needs a value set first.
        /// </summary>
        public decimal receipt_font_size_ratio { get; set; }

        //By Word, By Char (For East Asian Language Word)
        public bool receipt_by_word { get; set; }

        public bool receipt_no_reset_daily { get; set; }

        public bool receipt_no_waiting { get; set; }

        /// <summary>
        /// Int setting that starts at 0 when unset. The values it allows are not defined in this
        /// class.
        /// </summary>
        public int receipt_invoice_no_font { get; set; }

        public bool receipt_note { get; set; }

        public bool receipt_customer_info { get; set; }

        public bool receipt_display_pax { get; set; }

        public string receipt_default_customer_name { get; set; }

        public bool receipt_no_discount { get; set; }

        public bool receipt_tax_invoice { get; set; }

        public bool receipt_print_item_remark { get; set; }

        public bool receipt_print_no_price_item { get; set; }

        public bool receipt_no_combo_detail { get; set; }

        public bool receipt_disable_alias { get; set; }

        //Order
        public bool order_display_alias { get; set; }

        public int order_print_time { get; set; }

        //Disable Bill Discount
        public bool discount_disabled { get; set; }

		public bool check_print_not_paid_bill { get; set; }
		
		public bool receipt_print_original_price { get; set; }

		//Kitchen Slip
        public bool kitchen_print { get; set; }

        public bool kitchen_print_queue_no { get; set; }

        public bool kitchen_print_recipe { get; set; }

        public int kitchen_print_time { get; set; }

        public bool kitchen_slip_price { get; set; }

        /// <summary>
        /// Sits next to kitchen_print_combo_name. The two are separate bools, so either can be on
        /// without the other.
        /// </summary>
        public bool kitchen_print_combo { get; set; }

        //add on 20180614
        public bool kitchen_print_combo_name { get; set; }

        public bool kitchen_modifier_newline { get; set; }

        /// <summary>
        /// Itemized and consolidated slips are separate flags. Nothing here stops both, or neither,
        /// from being set.
        /// </summary>
        public bool kitchen_itemized_slip { get; set; }

        public bool kitchen_consolidated_slip { get; set; }

        public int kitchen_slip_font_size { get; set; } //0 -> Normal, 1 -> Double Width, 2 -> Double Height

        //add on 20150716, for sushi only.
        public bool kitchen_print_cancel_slip { get; set; }

        //Uses by inter-language printing. e.g. Printing in English or Foreign Language.
        public string kitchen_slip_language { get; set; }

        /// <summary>
        /// The kitchen font is a free string with no list of allowed values, unlike the
        /// receipt_font list in the comment above.
        /// </summary>
        public string kitchen_font { get; set; }

        public decimal kitchen_font_size_ratio { get; set; }

        //Kitchen Display
        public bool kitchen_display_alias { get; set; }

        public bool kitchen_display_system { get; set; }

        public bool kitchen_quantifier_underline { get; set; }

        //KDS
        public bool kds_display_order_after_payment { get; set; }

        public bool kds_print_slip_upon_completed { get; set; }

        //Label Slip
        public bool label_print { get; set; }

        public bool order_seperation_line { get; set; }

        public bool order_slip { get; set; }

        /// <summary>
        /// Starts at 0 when unset, like the other font ratios.
        /// </summary>
        public decimal order_slip_font_size_ratio { get; set; }

        //User Control
        public bool payment_notification { get; set; }

        public bool payment_quick { get; set; }

        public bool user_control { get; set; }

        //Tax and Rounding
        public bool service_charge { get; set; }

        /// <summary>
        /// A decimal rate that starts at 0. It is kept apart from the service_charge flag, so a
        /// rate can be stored while the charge is off.
        /// </summary>
        public decimal service_charge_rate { get; set; }

        public bool tax { get; set; }

        /// <summary>
        /// Free-form string. The methods it accepts are decided where it is read.
        /// </summary>
        public string tax_method { get; set; }

        /// <summary>
        /// Like service_charge_rate, a decimal kept apart from its flag. Its scale is set by the
        /// code that reads it.
        /// </summary>
        public decimal tax_rate { get; set; }

        public bool tax_without_service_charge { get; set; }

        public string tax_name { get; set; }

        /// <summary>
        /// A decimal that starts at 0 when unset. It sits alongside the rounding_up and
        /// rounding_to_nearest flags.
        /// </summary>
        public decimal rounding_base { get; set; }

        public bool rounding_up { get; set; }

        /// <summary>
        /// rounding_up and rounding_to_nearest are independent bools. This class does not stop both
        /// from being true.
        /// </summary>
        public bool rounding_to_nearest { get; set; }

        public bool rounding_cashless { get; set; }

        //Inventory Control (IC)
        public bool inventory_control { get; set; }

        //Customer Count
        public bool pax { get; set; }

        //Customer Count Additional Details
        public bool pax_detail { get; set; }

        //Company Info
        public string company_name { get; set; }

        public string company_name_alias { get; set; }

        public string company_tax_reg_no { get; set; }

        public string company_postcode { get; set; }

        public string company_address { get; set; }

        public string company_country { get; set; }

        public string company_tel { get; set; }

        /// <summary>
        /// Operating times are stored as pairs of start and end strings: one general pair, one for
        /// each weekday, and one for ph. No time format is checked here.
        /// </summary>
        public string company_operating_time_start { get; set; }

        public string company_operating_time_end { get; set; }

        public string company_operating_time_mon_start { get; set; }

        public string company_operating_time_mon_end { get; set; }

        public string company_operating_time_tue_start { get; set; }

        public string company_operating_time_tue_end { get; set; }

        public string company_operating_time_wed_start { get; set; }

        public string company_operating_time_wed_end { get; set; }

        public string company_operating_time_thu_start { get; set; }

        public string company_operating_time_thu_end { get; set; }

        public string company_operating_time_fri_start { get; set; }

        public string company_operating_time_fri_end { get; set; }

        public string company_operating_time_sat_start { get; set; }

        public string company_operating_time_sat_end { get; set; }

        public string company_operating_time_sun_start { get; set; }

        public string company_operating_time_sun_end { get; set; }

        public string company_operating_time_ph_start { get; set; }

        public string company_operating_time_ph_end { get; set; }

        /// <summary>
        /// A single bool for all days, kept apart from the time strings above. How it affects them
        /// is up to the code that reads it.
        /// </summary>
        public bool company_operating_next_day { get; set; }

        public string company_description { get; set; }

        public string floor_plan_table_name { get; set; }

        public bool customer_point { get; set; }

        /// <summary>
        /// Starts at 0 when unset. Like the marketing rates, its meaning as a multiplier or divisor
        /// is decided elsewhere.
        /// </summary>
        public decimal customer_point_conversion_rate { get; set; }

        //POS Terminal ID
        public string terminal_id { get; set; }

        //Timespan
        public int order_forbid_item_delete_lapse { get; set; }

        /// <summary>
        /// DefaultValue here is metadata only. A new ConfigModel holds UIControlLevel's zero-valued
        /// member, not Manager, unless a serializer or caller applies the attribute. The same holds
        /// for the other ui_control levels below.
        /// </summary>
        [DefaultValue(UIControlLevel.Manager)]
        public UIControlLevel ui_control_table_delete { get; set; }

        [DefaultValue(UIControlLevel.Manager)]
        public UIControlLevel ui_control_order_delete { get; set; }

        /// <summary>
        /// A single string, not a list. Any splitting into separate items happens where it is read.
        /// </summary>
        public string ui_control_order_delete_excepted_items { get; set; }

        [DefaultValue(UIControlLevel.Manager)]
        public UIControlLevel ui_control_invoice_void { get; set; }

        [DefaultValue(UIControlLevel.Manager)]
        public UIControlLevel ui_control_till_open { get; set; }

        [DefaultValue(UIControlLevel.Manager)]
        public UIControlLevel ui_control_order_change_item_price { get; set; }

        /// <summary>
        /// The gto settings are all strings, including the port and the dates. Conversion to
        /// numbers or dates is left to the code that uses them.
        /// </summary>
        public string gto_interface { get; set; }

        public string gto_genesis_date { get; set; }

        public string gto_upload_time { get; set; }

        public string gto_ftp_svr { get; set; }

        public string gto_ftp_usr { get; set; }

        public string gto_ftp_port { get; set; }

        public string gto_ftp_path { get; set; }

        /// <summary>
        /// Stored as a plain string property of the model, like instance_local_pwd below.
        /// </summary>
        public string gto_ftp_pwd { get; set; }

        public string gto_mall_id { get; set; }

        public string gto_machine_id { get; set; }

        public string gto_ftp_type { get; set; }

        //Local Server
        public string instance_local_svr { get; set; }

        public string instance_local_usr { get; set; }

        public string instance_local_pwd { get; set; }

        //Deliveroo
        public bool delivery_now { get; set; }
        /// <summary>
        /// A decimal minimum that starts at 0 when unset.
        /// </summary>
        public decimal delivery_order_min { get; set; }

        //QR Code Self-Ordering
        public string qrcode_order_app_theme { get; set; }
        public bool qrcode_order_control { get; set; }
        public string qrcode_slip_msg { get; set; }
	    
        //Queue
        public int queue_skip_expiry_min { get; set; }
	    public bool queue_sms_notification { get; set; }
		/// <summary>
		/// Int that starts at 0 when unset, alongside the queue SMS flag.
		/// </summary>
		public int queue_sms_reminder { get; set; }

        //IT : General-提醒立即埋单与踢台时间
        public int dining_max_minutes { get; set; }

        public bool activation { get; set; }
        public string license { get; set; }

        /// <summary>
        /// A free string with no format defined in this class.
        /// </summary>
        public string cash_drawer_code { get; set; }

        //To free up server load by using offline client
        public string deploy_channel { get; set; }

        /// <summary>
        /// Starts at 0 when unset. An id of 0 cannot be told apart from one that was never set.
        /// </summary>
        public int client_id { get; set; }

        //General Menu INFO->prompt
        public bool debug { get; set; }

        public bool logging { get; set; }
        //IT Feb 6 -> General Menu INFO-> POS Offline Mode

        public bool offline_mode { get; set; }

        //Customization -> for Every Store
        public bool customization_cambodia { get; set; }//added on 20180508

        public bool customization_malaysia { get; set; }//added on 20180508

        /// <summary>
        /// One bool per customization, so more than one can be on at once.
        /// </summary>
        public bool customization_eltaria { get; set; }

        //Customization -> for Deliveroo delivery
        public string jpush_appkey { get; set; }

        public string jpush_masterkey { get; set; }

        /// <summary>
        /// Each delivery stage (prepare, deliver, delivered) has its own title and alert strings.
        /// </summary>
        public string delivery_push_on_prepare_title { get; set; }

        public string delivery_push_on_prepare_alert { get; set; }

        public string delivery_push_on_deliver_title { get; set; }

        public string delivery_push_on_deliver_alert { get; set; }

        public string delivery_push_on_delivered_title { get; set; }

        public string delivery_push_on_delivered_alert { get; set; }

        //Allow zero balance above sum of amount
        public bool balance_validation { get; set; }
        /// <summary>
        /// A guid held as a string with no format check here.
        /// </summary>
        public string member_price_tag_guid { get; set; }

		//Allow Balance below certain amount to maintain payable amount
		public decimal balance_validation_min_amount { get; set; }
		/// <summary>
		/// A message text stored next to the balance-validation minimum amount.
		/// </summary>
		public string balance_validation_msg { get; set; }

        /// <summary>
        /// Null on a new ConfigModel. Once a ConfigMarketingModel is created, its constructor fills
        /// all of its sections.
        /// </summary>
        public ConfigMarketingModel marketing { get; set; }

        public bool crm_sync { get; set; }

        /// <summary>
        /// Null on a new ConfigModel, since no constructor creates it.
        /// </summary>
        public Emenu emenu { get; set; }
    }

    /// <summary>
    /// E-menu look settings. Colours and ad text are strings, the ad font size is a decimal, and
    /// the ad speed is an int, all starting null or 0.
    /// </summary>
    public class Emenu
    {
        public bool disable_soupbase_selection { get; set; }
        public string primary_color { get; set; }
        public string primary_bg_color { get; set; }
        public string secondary_bg_color { get; set; }
        public string third_bg_color { get; set; }
        public string recommended_color { get; set; }
        public string premium_color { get; set; }
        public string text_icon_color { get; set; }
        public string carousel_text_ads { get; set; }
        public string carousel_text_ads_color { get; set; }
        public decimal carousel_text_ads_font_size { get; set; }
        public int carousel_text_ads_font_speed { get; set; }
    }
}
