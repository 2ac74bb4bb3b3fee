/*
 * Hosts a browser control that shows a city map page, and offers public methods that take a
 * building type code and a building index. The constructor picks the map page from two settings:
 * the Flash flag and the public-version flag. For the non-Flash page it also passes the UI
 * language in the query string. Each building lookup filters the first table of the account's
 * building list by type and index. GetBuildingName turns the matched row into a display label,
 * CallWebsite builds a URL from the row's id, and CallTask opens the dialog for a building kind
 * and task number. Two non-modal place windows are kept in fields so a repeat request reuses them,
 * and their Closed handlers clear those fields.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using Sydelia.SimTradeV4.Client.UI;

using Sydelia.SimTradeV4.Client.Common.DoOperationBehavior;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.Bank;
using Sydelia.SimTradeV4.Client.Common;
using BaoJian = Sydelia.SimTradeV4.Client.BusinessDialog.ForBusinessDigWebForm;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.AdvertisingCompany;

namespace Sydelia.SimTradeV4.Client.Main
{
	/// <summary>
	/// CityMapControl 的摘要说明。
	/// </summary>
	public class CityMapControl : WebContainerControl,ISwitchableControl
	{
        /// <summary>
        /// The only child control; the constructor hands it to InitializeWebControl together with
        /// the page chosen from the settings.
        /// </summary>
        private AxSHDocVw.AxWebBrowser webBrowserMain;//这个是最原始的状态的页面

		/// <summary>
		/// Static, so one instance is shared by every CityMapControl. CallTask creates it only
		/// while it is null; otherwise it shows a notice and activates the existing window.
		/// </summary>
		public static Sydelia.SimTradeV4.Client.CompanyAdmin.ASoneWebCtrl ff;

        /// <summary>
        /// Holds the open window for building kind 10, task 0. MarketingPlaceForm_Closed sets it
        /// back to null, so the next request creates a fresh window instead of touching a closed
        /// one.
        /// </summary>
        private System.Windows.Forms.Form marketingPlaceForm;
        /// <summary>
        /// Same pattern as marketingPlaceForm, for building kind 9, task 0, cleared by
        /// FactoryPlaceForm_Closed.
        /// </summary>
        private System.Windows.Forms.Form factoryPlaceForm;

		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent has to run first, because webBrowserMain is created there and passed
		/// to InitializeWebControl afterwards.
		/// </summary>
		public CityMapControl()
		{
			
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			int isPublicVersion = ApplicationManager.Instance.CommonSettings.IsPublicVersion;

			//为解决新主题问题添加
			int isFlash = ApplicationManager.Instance.CommonSettings.IsFlash;
			// When IsFlash is 1, a page without a query string is loaded and the constructor
			// returns early, so UILanguage is never read in this case.
			if (isFlash == 1)
			{
				// A value of 0 selects the plain page; any other value, not only 1, selects the
				// "-1" page.
				if (isPublicVersion == 0)
				{
					InitializeWebControl( this, webBrowserMain, "html-citymap.html" );
				}
				else
				{
					InitializeWebControl( this, webBrowserMain, "html-citymap-1.html" );
				}
				return;
			}

            //为解决新版界面不兼容的问题.
            string language = ApplicationManager.Instance.CommonSettings.UILanguage;
			// Any nonzero setting is sent as isPublicVersion=1; for example, a setting of 2 with
			// language "Default" loads html-citymap-html.html?language=Default&isPublicVersion=1.
			if( isPublicVersion == 0 )
			{
				InitializeWebControl( this, webBrowserMain, "html-citymap-html.html?language=" + language + "&isPublicVersion=0" );
			}
			else
			{
				InitializeWebControl( this, webBrowserMain, "html-citymap-html.html?language=" + language + "&isPublicVersion=1" );
			}
		}
		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose, not from finalization;
			// the base class is disposed in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region 组件设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CityMapControl));
            this.webBrowserMain = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.webBrowserMain)).BeginInit();
            this.SuspendLayout();
            // 
            // webBrowserMain
            // 
            this.webBrowserMain.Enabled = true;
            this.webBrowserMain.Location = new System.Drawing.Point(48, 64);
            this.webBrowserMain.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowserMain.OcxState")));
            this.webBrowserMain.Size = new System.Drawing.Size(544, 272);
            this.webBrowserMain.TabIndex = 0;
            // 
            // CityMapControl
            // 
            this.Controls.Add(this.webBrowserMain);
            this.Name = "CityMapControl";
            this.Size = new System.Drawing.Size(640, 480);
            ((System.ComponentModel.ISupportInitialize)(this.webBrowserMain)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 获得“公用控件”存放的路径。
		/// </summary>
		/// <returns></returns>
		public string GetUIPath()
		{
			return PathManager.UIPath;
		}

		/// <summary>
		/// Returns a label for a building. The account's row name is used only with the "Default"
		/// language. Other languages get a fixed English label picked through htZhuGanLei. When
		/// there is no table, no matching row, or no English label, a formatted string built from
		/// the raw inputs is returned.
		/// </summary>
		public string GetBuildingName( string buildingType, string buildingIndex )
		{
			
			// Maps a type code to the case number of the English switch below. The numbering
			// differs from the location table in CallTask, so the two tables cannot be swapped.
			Hashtable htZhuGanLei = new Hashtable( 30 );//总数为15个
			htZhuGanLei.Add( "04", 0 );//保险公司
			htZhuGanLei.Add( "05", 1 );//外汇管理局
			htZhuGanLei.Add( "06", 2 );//海关（检验检疫）
			htZhuGanLei.Add( "08", 3 );//银行
			htZhuGanLei.Add( "09", 4 );//工厂大楼
			htZhuGanLei.Add( "10", 5 );//免税市场
			htZhuGanLei.Add( "11", 6 );//大公司
			htZhuGanLei.Add( "12", 7 );//货代公司
			htZhuGanLei.Add( "13", 8 );//海关（报关）
			htZhuGanLei.Add( "14", 9 );//商品交易市场
			htZhuGanLei.Add( "15", 10 ); //广告公司

			htZhuGanLei.Add( "18", 11 ); //邮政局
			htZhuGanLei.Add( "19", 12 ); // 贸促会

			htZhuGanLei.Add( "20", 13 ); // 外汇管理局2
			htZhuGanLei.Add( "21", 14 ); // 化学材料检测中心
			

            // Guards against a building list with no tables; in that case the lookup is skipped
            // and the method falls through to the fallback label.
            if (ApplicationManager.Instance.Account.A04BuildingList.Tables.Count > 0)
            {
                // The type is placed in the filter without quotes and the index inside single
                // quotes, so the same type and index pair matches the same rows as in
                // GetBuildingId and CallTask.
                DataRow[] dataRows = ApplicationManager.Instance.Account.A04BuildingList.Tables[0].Select(string.Format("A0402={0} and A0442 = '{1}' ", buildingType, buildingIndex));
                if (dataRows.Length > 0)
                {
                    string language = ApplicationManager.Instance.CommonSettings.UILanguage;

                    // In the default language, type "06" always gets a fixed label and never the
                    // stored name; every other type returns column A0407 of the first matching
                    // row, or null if that value is not a string.
                    if (language == "Default")
                    {
                        if (buildingType == "06")
                        {
                            return "海关(检验检疫)";
                        }
                        return dataRows[0]["A0407"] as string;
                    }

                    // Hashtable throws on a null key, so a null type is turned into a null index
                    // here, and no English label is chosen for it.
                    object nameIndex = buildingType == null ? null : htZhuGanLei[buildingType];
                    if (nameIndex != null)
                    {
                        // Example: type "13" maps to 8 and yields "Customs". Types "20" and "05"
                        // both yield "SAFE", and "11" and "12" both yield "Shipping Co.".
                        switch ((int)nameIndex)
                        {
                            case 0:
                                return "Insurance Co.";
                            case 1:
                                return "SAFE";
                            case 2:
                                return " Customs（CIQ）";
                            case 3:
                                return "Bank";
                            case 4:
                                return "Factory";
                            case 5:
                                return "SAT";
                            case 6:
                                return "Shipping Co.";
                            case 7:
                                return "Shipping Co.";
                            case 8:
                                return "Customs";
                            case 9:
                                return "Market";
                            case 10:
                                return "Advertisement co.";

                            case 11:
                                return "Post Office";
                            case 12:
                                return "CCPIT";

                            case 13:
                                return "SAFE";
                            case 14:
                                return "Chemical Testing";
                        }
                    }

                }
            }
			// Reached when the row is missing, or when the language is not default and the type
			// has no entry. For example, type "07" with index "3" gives "建筑物类型:07,序号:3".
			return string.Format("建筑物类型:{0},序号:{1}", buildingType, buildingIndex);
		}

		/// <summary>
		/// Opens a building's web page, at CompanyUrl/segment/Id/index.aspx. The segment is the
		/// building type, except for type "14".
		/// </summary>
		public void CallWebsite( string buildingType, string buildingIndex )
		{
			
			string CompanyUrl = ApplicationManager.Instance.CommonSettings.CompanyUrl;


			// A null id means there is no table, no matching row, or an A0401 value that is not a
			// string. The user is alerted and nothing is opened.
			string Id = GetBuildingId( buildingType, buildingIndex );
            if (Id == null)
            {
                Sydelia.SimTradeV4.Client.Utility.Alert.Show("REPLACE: 未查到此机构信息");
                return;
            }
			string weUrl;
			// Type "14" uses the path segment "22" instead of its own code; for example, Id "X"
			// gives CompanyUrl/22/X/index.aspx?databasename=….
			if( buildingType == "14" )
			{
                // The database name is passed through OperationHelper.Encode before it is placed
                // in the query string.
                weUrl = string.Format("{0}/{1}/{2}/index.aspx?databasename={3}", CompanyUrl, "22", Id, Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.Encode(OperationHelper.DataBaseName, "YOUR_ENCODE_KEY"));
			}
			else
			{
                weUrl = string.Format("{0}/{1}/{2}/index.aspx?databasename={3}", CompanyUrl, buildingType, Id, Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.Encode(OperationHelper.DataBaseName, "YOUR_ENCODE_KEY"));
			}
			// The finished URL is handed to the application to open; this method does not wait for
			// any result.
			ApplicationManager.Instance.OpenLink( weUrl );
		}

		/// <summary>
		/// 调用特定机构的某项业务。
		/// </summary>
		/// <param name="buildingType"></param>
		/// <param name="buildingIndex"></param>
		/// <param name="taskId"></param>
		public void CallTask( string buildingType, string buildingIndex, string taskId )
		{
			// Maps the task id string from the caller to the task number used by the inner
			// switches. It is not an identity mapping: "11" maps to 8, while "8", "9" and "10" map
			// to 9, 10 and 11.
			Hashtable htPlace = new Hashtable( 28,0.5f );//总数为13个
			htPlace.Add( "0", 0 );
			htPlace.Add( "1", 1 );
			htPlace.Add( "2", 2 );
			htPlace.Add( "3", 3 );
			htPlace.Add( "4", 4 );
			htPlace.Add( "5", 5 );
			htPlace.Add( "6", 6 );
			htPlace.Add( "7", 7 );
			htPlace.Add( "11", 8 );
			htPlace.Add( "8", 9 );
			htPlace.Add( "9", 10 );
			htPlace.Add( "10", 11 );
			htPlace.Add( "12", 12 );

			// Maps a building type code to the outer switch case. Every value from 0 to 13 has a
			// case below; a code with no entry, such as "20", ends at the generic alert.
			Hashtable location = new Hashtable( 30,0.5f );//总数为14个
			location.Add( "06", 0 );
			location.Add( "21", 1 );
			location.Add( "08", 2 );

			location.Add( "04", 3 );
			location.Add( "05", 4 );
			location.Add( "10", 5 );
			location.Add( "11", 6 );
			location.Add( "12", 7 );
			location.Add( "13", 8 );
			location.Add( "09", 9 );
			location.Add( "14", 10 );
			location.Add( "15", 11 );

			location.Add( "18", 12 );
			location.Add( "19", 13 );


			// The account check comes before any lookup. If A0445 is not 1, or there is no
			// building list, a simulation message is shown and no dialog opens.
			if( ApplicationManager.Instance.Account.A0445!=1 || ApplicationManager.Instance.Account.A04BuildingList == null )
			{
				SimMessageWeb.ShowSimMessageWebForm( "X1", "100", 0 );
				return;
			}

            string Id = null;

            // The same row lookup as GetBuildingId, done inline after the null check on the
            // building list.
            if (ApplicationManager.Instance.Account.A04BuildingList.Tables.Count > 0)
            {
                DataRow[] dataRows = ApplicationManager.Instance.Account.A04BuildingList.Tables[0].Select( string.Format( "A0402 = {0} AND A0442 = '{1}'", buildingType, buildingIndex ) );
                if( dataRows.Length > 0 )
                {
                    Id = dataRows[ 0 ][ "A0401" ] as string;
                }
            }

            if (Id == null)
            {
                Sydelia.SimTradeV4.Client.Utility.Alert.Show("REPLACE: 未查到此机构信息");
                return;
            }

			// Null inputs are kept away from the Hashtable indexers, which would throw on a null
			// key.
			object buildingKind = buildingType == null ? null : location[ buildingType ];
			object taskKind = taskId == null ? null : htPlace[ taskId ];
			// An unknown or null task id becomes -1. That value matches no inner case, so the
			// building's generic alert is shown instead.
			int taskNo = taskKind == null ? -1 : (int) taskKind;
			// The alert shows the raw type, index and task id, which helps trace which map element
			// sent an unexpected combination.
			if( buildingKind == null )
			{
				Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
				return;
			}

			// Each handled task returns right after opening its UI. A task number without a case
			// falls through to that kind's alert, not to the next kind.
			switch( (int) buildingKind )
			{
				case 0:	//海关（检验检疫）
					switch( taskNo )
					{
						case 0:
							// ShowContractUI takes the building id, a company type, an XSLT
							// template, the behaviour object that carries out the operation, a
							// header image and a title. Cases 0 and 2 share a company type but
							// differ in behaviour.
							ContractUIHelper.ShowContractUI( Id, CompanyType.国家出入境检验检疫局, "html-ForBusinessDig-1.xslt", new DoOperationBehaviorByBaoJian( ), "images-map-yewu-t_024.gif", "出口报检" );
							return;
						case 1:
							ContractUIHelper.ShowContractUI( Id, CompanyType.国家出入境检验检疫局2, "html-ForBusinessDig-1.xslt", new DoOperationBehaviorByBaoJian( ), "images-map-yewu-t_025.gif", "进口报检" );
							return;
						case 2:
							ContractUIHelper.ShowContractUI( Id, CompanyType.国家出入境检验检疫局, "html-ForBusinessDig-1.xslt", new DoOperationBehaviorBySQZM( ), "images-map-yewu-t_026.gif", "申请证明" );
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
				case 1:	//化学材料检测中心
					switch( taskNo )
					{
						case 0:
							ContractUIHelper.ShowContractUI( Id, CompanyType.化学材料检测中心, "html-ForBusinessDig-1.xslt", new DoOperationBehaviorBySQZM( ), "images-map-yewu-t_026.gif", "申请鉴定" );
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
				case 2:	//银行
					switch( taskNo )
					{
						case 0:	//银联系开户
							// Bank operations open modally, so CallTask does not return until the
							// dialog closes. Each case passes a different operation object to the
							// same form.
							BankOperationForm f1 = new BankOperationForm( new BankOpenAccountOperation( ), Id );
							f1.ShowDialog( );
							return;
						case 1:	//贷款申请
							BankOperationForm f2 = new BankOperationForm( new BankDaiKuanOperation( ), Id );
							f2.ShowDialog( );
							return;
						case 2:	//还款申请
							BankOperationForm f3 = new BankOperationForm( new BankHuanDaiOperation( ), Id );
							f3.ShowDialog( );
							return;
							
						case 3:	//领外汇核销单 外管局
							ContractUIHelper.ShowContractUI( Id, CompanyType.无需使用, "html-ForBusinessDig-0.xslt", new DoOperationBehaviorBySLJKFHHX( ), "images-map-yewu-t_004.gif", "申领进口付汇核销单" );
							return;
						case 4:	//开出口信用证
							// Several bank cases open the same form; only the mode string passed
							// with the id differs, for example "1" here and "2" in case 5.
							shenqingkaizhengWebForm f4 = new shenqingkaizhengWebForm(Id, "1");
							f4.ShowDialog();
							return;
						case 5:	//开出口信用证
							shenqingkaizhengWebForm f5 = new shenqingkaizhengWebForm(Id, "2");
							f5.ShowDialog();
							return;
						case 6:	//开进口入账通知
							shenqingkaizhengWebForm f6 = new shenqingkaizhengWebForm(Id, "8");
							f6.ShowDialog();
							return;
						case 7:	//开出单赎汇通知
							shenqingkaizhengWebForm f7 = new shenqingkaizhengWebForm(Id, "15");
							f7.ShowDialog();
							return;
						case 8:	//进口入账通知
							// The same ForBusinessDigWebForm class that is aliased as BaoJian; the
							// last two strings select what the form shows.
							BusinessDialog.ForBusinessDigWebForm f8 = new BusinessDialog.ForBusinessDigWebForm(Id, "1", "8");
							f8.ShowDialog();
							return;

						case 9:	//开出口信用证核销单
							shenqingkaizhengWebForm f9 = new shenqingkaizhengWebForm(Id, "9");
							f9.ShowDialog();
							return;
						case 10:	//退税核销单
							shenqingkaizhengWebForm f10 = new shenqingkaizhengWebForm(Id, "19");
							f10.ShowDialog();
							return;

						case 11:	//进口开证申请

							shenqingkaizhengWebForm f11 = new shenqingkaizhengWebForm(Id, "16");
							f11.ShowDialog();
							return;
						case 12:	//出口开证申请

							shenqingkaizhengWebForm f12 = new shenqingkaizhengWebForm(Id, "17");
							f12.ShowDialog();
							return;

					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
				case 3:	//保险公司
					switch( taskNo )
					{
						case 0:
							// The insurance cases reuse the two form classes used by the bank,
							// again selected by mode strings.
							shenqingkaizhengWebForm f1 = new shenqingkaizhengWebForm(Id, "3");
							f1.ShowDialog();
							return;
						case 1:
							BusinessDialog.ForBusinessDigWebForm f2 = new BusinessDialog.ForBusinessDigWebForm(Id, "1", "9");
							f2.ShowDialog();
							return;
					}					
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
				case 4:	//外汇管理局
					switch( taskNo )
					{
						case 0:
							ContractUIHelper.ShowContractUI( Id, CompanyType.无需使用, "html-ForBusinessDig-0.xslt", new DoOperationBehaviorBySQCKSHHXD( ), "images-map-yewu-t_033.gif", "申领出口收汇核销单" );
							return;
						
						case 1:
							// Tasks 1 and 3 share the static window. Whichever task opens it first
							// decides the first constructor argument, 0 or 1; a later request for
							// the other task only activates that same window.
							if( ff == null )
							{
								ff = new Sydelia.SimTradeV4.Client.CompanyAdmin.ASoneWebCtrl( 0, Id );
								ff.Show( );
							}
							else
							{
								System.Windows.Forms.MessageBox.Show( "您已打开外汇管理局应用服务平台窗口，请勿重复打开！" );
								ff.Activate( );
							}
							return;
						case 2:	//申领
							ContractUIHelper.ShowContractUI( Id, CompanyType.无需使用, "html-ForBusinessDig-1.xslt", new DoOperationBehaviorByJKHXBA( ), "images-map-yewu-t_035.gif", "进口付汇备案" );
							return;
						case 3:
							if( ff == null )
							{
								ff = new Sydelia.SimTradeV4.Client.CompanyAdmin.ASoneWebCtrl( 1, Id );
								ff.Show( );
							}
							else
							{
								System.Windows.Forms.MessageBox.Show( "您已打开外汇管理局应用服务平台窗口，请勿重复打开！" );
								ff.Activate( );
							}
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
				case 5:	//免税市场
					switch( taskNo )
					{
						case 0:	//申领免税证明
							// BaoJian is an alias of ForBusinessDigWebForm, so this is the same
							// dialog class as in other cases, with mode "3".
							BaoJian f1 = new BaoJian( Id, "1", "3" );
							f1.ShowDialog( );
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;

				case 6:	//大公司
					switch( taskNo )
					{
						case 0:	//下外销订单
							// Kind 7, task 0 below opens this exact form with the same arguments.
							BaoJian f1 = new BaoJian( Id, "1", "5" );
							f1.ShowDialog( );
							return;
						case 1:	//下内销订单
							BusinessDialog.ForBusinessDigWebForm f2 = new BusinessDialog.ForBusinessDigWebForm(Id, "1", "6");
							f2.ShowDialog();
							return;
						case 2:	//发货
                            BusinessDialog.ForBusinessDigWebForm f3 = new BusinessDialog.ForBusinessDigWebForm(Id, "1", "7");
							f3.ShowDialog();
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
				case 7:	//货代公司
					switch( taskNo )
					{
						case 0:	//下外销订单
							BaoJian f1 = new BaoJian( Id, "1", "5" );
							f1.ShowDialog( );
							return;
						case 1:	//发货
                            BusinessDialog.ForBusinessDigWebForm f2 = new BusinessDialog.ForBusinessDigWebForm(Id, "1", "7");
							f2.ShowDialog();
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
				case 8:	//海关
					switch( taskNo )
					{
						case 0:	//开寄订单
							shenqingkaizhengWebForm f1 = new shenqingkaizhengWebForm(Id, "5");
							f1.ShowDialog();
							return;
						case 1:	//开寄收汇
							shenqingkaizhengWebForm f2 = new shenqingkaizhengWebForm(Id, "6");
							f2.ShowDialog();
							return;
						case 2:	//开出口提货单	改为申请证明
							// Cases 2, 3 and 4 open the same form class, told apart only by the
							// third argument ("1", "2" or "4").
							BusinessDialog.ForBusinessDigWebForm f3 = new BusinessDialog.ForBusinessDigWebForm(Id, "1", "1");
							f3.ShowDialog();
							return;
						case 3:	//开进口订单
							BusinessDialog.ForBusinessDigWebForm f3_1 = new BusinessDialog.ForBusinessDigWebForm(Id, "1", "2");
							f3_1.ShowDialog();
							return;
						case 4:	//开出口入账通知
							BusinessDialog.ForBusinessDigWebForm f4 = new BusinessDialog.ForBusinessDigWebForm(Id, "1", "4");
							f4.ShowDialog();
							return;
						case 5:	//出口提货
							Sydelia.SimTradeV4.Client.Common.ContractUIHelper.ShowContractUI( Id, Sydelia.SimTradeV4.Client.OperationLogic.CompanyType.无需使用, "html-ForBusinessDig-1.xslt", new Sydelia.SimTradeV4.Client.Common.DoOperationBehavior.DoOperationBehaviorByTiHuo( ), "images-map-yewu-t_032.gif", "提货" );
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
					
				case 9:	//工厂
					switch( taskNo )
					{
						case 0:	//下内销订单
							// Non-modal, unlike most tasks. The window is created once, its Closed
							// event clears the field, and a later request restores and focuses it
							// instead of opening a second copy.
							if( factoryPlaceForm == null )
							{
								// The third argument is true here and false for the market window
								// at kind 10; otherwise both windows are built the same way.
								factoryPlaceForm = new Sydelia.SimTradeV4.Client.Marketing.MarketingPlaceForm( ApplicationManager.Instance.Account.A0426,Id,true );
								factoryPlaceForm.Closed += new EventHandler( FactoryPlaceForm_Closed );
								factoryPlaceForm.Show( );
							}
							else
							{

								// If restoring or activating the stored window throws, the catch
								// block discards it and builds a new one with a fresh Closed
								// subscription.
								try
								{
									factoryPlaceForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
									factoryPlaceForm.Activate();
								}
								catch (System.Exception)
								{
									factoryPlaceForm = new Sydelia.SimTradeV4.Client.Marketing.MarketingPlaceForm(ApplicationManager.Instance.Account.A0426,Id,true);
                                    factoryPlaceForm.Closed += new EventHandler(FactoryPlaceForm_Closed);
									factoryPlaceForm.Show();
								}
							}
							return;
						case 1:	//索要发票
							Sydelia.SimTradeV4.Client.Common.ContractUIHelper.ShowContractUI( Id, Sydelia.SimTradeV4.Client.OperationLogic.CompanyType.无需使用, "html-ForBusinessDig-0.xslt", new Sydelia.SimTradeV4.Client.Common.DoOperationBehavior.DoOperationBehaviorBySuoYaoFaPiao( ), "images-map-yewu-t_017.gif", "索要发票" );
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
				case 10:	//商品交易市场
					switch( taskNo )
					{
						case 0:	//下自用订单

							// Same reuse logic as the factory window, using the separate
							// marketingPlaceForm field, so both windows can be open at the same
							// time.
							if( marketingPlaceForm == null )
							{
								marketingPlaceForm = new Sydelia.SimTradeV4.Client.Marketing.MarketingPlaceForm( ApplicationManager.Instance.Account.A0426,Id,false );
								marketingPlaceForm.Closed += new EventHandler( MarketingPlaceForm_Closed );
								marketingPlaceForm.Show( );
							}
							else
							{

								try
								{
									marketingPlaceForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
									marketingPlaceForm.Activate();
								}
								catch (System.Exception)
								{
									marketingPlaceForm = new Sydelia.SimTradeV4.Client.Marketing.MarketingPlaceForm(ApplicationManager.Instance.Account.A0426,Id,false);
									marketingPlaceForm.Closed += new EventHandler( MarketingPlaceForm_Closed );
									marketingPlaceForm.Show();
								}

							}
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
				case 11:	//广告公司
					switch( taskNo )
					{
						case 0:	//获取市场资讯，可使用搜索引擎
							// Both advertising tasks open modal forms that take only the building
							// id.
							Sydelia.SimTradeV4.Client.AdvertisingCompany.MarketInfoWebForm f1 = new MarketInfoWebForm(Id);
							f1.ShowDialog();
							
							return;
						case 1:	//投广告
							Sydelia.SimTradeV4.Client.AdvertisingCompany.AdvertisingWebForm f2 = new AdvertisingWebForm(Id);
							f2.ShowDialog();
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
				case 12:	//邮局
					switch( taskNo )
					{
						case 0:	//T/T寄单
							// The post-office task uses ShowContractUI with the generic company
							// type and its own behaviour object.
							Sydelia.SimTradeV4.Client.Common.ContractUIHelper.ShowContractUI( Id, Sydelia.SimTradeV4.Client.OperationLogic.CompanyType.无需使用, "html-ForBusinessDig-1.xslt", new Sydelia.SimTradeV4.Client.Common.DoOperationBehavior.DoOperationBehaviorByDHL( ), "images-map-yewu-t_020.gif", "T/T寄单" );
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
				case 13:	//贸促会
					switch( taskNo )
					{
						case 0:	//申领证明
							// Uses the same behaviour and image as the certificate task at kind 0,
							// but with a different company type.
							Sydelia.SimTradeV4.Client.Common.ContractUIHelper.ShowContractUI( Id, Sydelia.SimTradeV4.Client.OperationLogic.CompanyType.中国国际贸易促进委员会, "html-ForBusinessDig-1.xslt", new Sydelia.SimTradeV4.Client.Common.DoOperationBehavior.DoOperationBehaviorBySQZM( ), "images-map-yewu-t_026.gif", "申请证明" );
							return;
					}
					Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
					return;
					
			}
			Sydelia.SimTradeV4.Client.Utility.Alert.Show( string.Format( "选择了某机构，类型是:{0}，序号是{1}，功能编号是{2}。", buildingType, buildingIndex, taskId ) );
			return;
		}


		/// <summary>
		/// Returns column A0401 of the first row matching the type and index. It returns null when
		/// there are no tables, no match, or a value that is not a string; CallWebsite treats null
		/// as "not found".
		/// </summary>
		private string GetBuildingId( string buildingType, string buildingIndex )
		{
			

			string Id = null;

            if (ApplicationManager.Instance.Account.A04BuildingList.Tables.Count > 0)
            {
                DataRow[] dataRows = ApplicationManager.Instance.Account.A04BuildingList.Tables[0].Select(string.Format("A0402={0} and A0442 = '{1}'", buildingType, buildingIndex));
                if (dataRows.Length > 0)
                {
                    Id = dataRows[0]["A0401"] as string;
                }
            }
			return Id;
		}


        /// <summary>
        /// Clearing the field makes the next kind 10, task 0 request create a new window instead of
        /// activating a closed one.
        /// </summary>
        private void MarketingPlaceForm_Closed( object sender, EventArgs e )
        {
            marketingPlaceForm = null;
        }
        /// <summary>
        /// Clearing the field makes the next kind 9, task 0 request create a new window.
        /// </summary>
        private void FactoryPlaceForm_Closed( object sender, EventArgs e )
        {
            factoryPlaceForm = null;
        }

		#region ISwitchableControl 成员

		/// <summary>
		/// The control keeps no switchable state, so being switched in or out needs no work here.
		/// </summary>
		public void Activate()
		{
		}

		public void Deactivate()
		{
		}

		#endregion
	}

}
