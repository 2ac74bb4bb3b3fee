/*
 * Defines the checks for one document type. Document fields are fuzzy-matched against company and
 * contract values, and two more are compared through CheckWithOperationNotCase.
 */
using System;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.CheckDoc;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
	public class CheckDocM61 : CheckDocBase
	{
		public CheckDocM61(string  m0001, string m0002, String answerXML) : base(m0001, m0002, answerXML)
		{
			this.docType = DocType.输欧盟纺织品产地证;
			// This equals the five checks issued in CheckDetail.
			this.CheckFieldCount = 5;
		}

		protected override void CheckDetail()
		{
			this.CheckWithCompanyByFuzzy("M6107", "1",
				"A0408", "A0410", "A0426");	
			
			this.CheckWithContractByFuzzy("M6108", "2",
				"M0709");		

			this.CheckWithContractByFuzzy("M6109", "3",
				"M0722","M0723");	

			this.CheckWithOperationNotCase("M6113", "M0131", "4");
			this.CheckWithOperationNotCase("M6116", "M0130", "6");			 			
		
 		}
	}
}
