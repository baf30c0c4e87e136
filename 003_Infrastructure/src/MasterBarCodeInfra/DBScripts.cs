/*
 * Supplies T-SQL scripts that define three stored procedures for component attributes. Each static
 * method returns a new list holding one CREATE OR ALTER script, and nothing here runs it.
 * sp_UpdateComponentAttributeValue and sp_UpdateCommonCompAttrib write a common attribute value
 * into ComponentMaster and MasterDescriptionDetailsTbl and may log an HTML summary to
 * ACC_UsrGenLogTrans. sp_InsComponentOption links a component to an attribute in ComponentOption.
 * All three follow one pattern: NOLOCK lookups in SysMessages and related tables, then the writes,
 * then a conditional log row, and a CATCH that records the error through sp_AddErrorLog before
 * raising a generic severity-16 error.
 */
namespace MasterBarCodeInfra
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Holds no state, so each call builds its script text from scratch and returns a list that no
    /// other caller shares.
    /// </summary>
    public class DBScripts
    {
        /// <summary>
        /// Returns a one-element list with the script for sp_UpdateComponentAttributeValue; running
        /// that script creates the procedure or replaces an existing one of that name. Inside the
        /// verbatim string each doubled quote becomes a single " character, which keeps the HTML
        /// style attributes inside the SQL single-quoted literals.
        /// </summary>
        public static List<string> sp_UpdateCompAttVal()
        {
            // In the procedure, @Component is first read from SysMessages (ObjectTypeId 3) and
            // then read again through StockParameter at @Location. A SELECT that assigns a
            // variable leaves it unchanged when no row matches and keeps the last row when several
            // match. So the second read overwrites the first only when a StockParameter row
            // exists, and ISNULL supplies 'Unknown Component' only for a matched row whose name is
            // NULL.
            List<string> _ListOfQuery = new List<string>();

            // The first UPDATE touches only ComponentMaster rows for @CommonCompAttID at @Location
            // whose BCN structure is neither approved, rejected nor cancelled. The second UPDATE
            // rewrites detail rows for the @CommonCompAttID and @CompID pair whose MDD_RefDocNo
            // matches any BCN structure, with no status filter. For example, a value of '12.5' is
            // stored as MDD_ParamValue '12.5' and MDD_ParamDesc '12.5~0~0'. A NULL value, which is
            // the parameter default, sets both columns to NULL.
            string Q = @"CREATE OR ALTER PROCEDURE [dbo].[sp_UpdateComponentAttributeValue]
        @DebugMode BIT,
        @CommonCompAttID INT,
        @CompID INT,
        @CommonCompValue NVARCHAR(50) = NULL,
        @CommonCompNo NVARCHAR(50),

		@EmployeeID INT = 1,
		@Location INT = 1,
		@WorkingDate DATETIME,
		@UserID INT,
		@UserName NVARCHAR(50) = 'SuperUser',
		@TerminalID NVARCHAR(20),

		@Messages as dbo.StringArray readonly

    AS
    BEGIN
        -- Variable declarations
        DECLARE @ErrorDesc NVARCHAR(2000);
        DECLARE @Component VARCHAR(MAX);
	
		DECLARE @CompCatName VARCHAR(MAX);
		DECLARE @CompCatCode VARCHAR(MAX);
		DECLARE @CompName VARCHAR(MAX);

		DECLARE @SysOption Bit = 0;

        BEGIN TRY
            -- Initialize error handling
            SET DEADLOCK_PRIORITY LOW;

			IF	@DebugMode = 1 --OR RTRIM(LTRIM(@UserName)) = 'SuperUser'
            BEGIN
                PRINT N'DEBUG MODE';
            END;

            -- Fetch group head based on context
            SELECT @Component = s.ObjectName 
            FROM [SysMessages] s WITH (NOLOCK) 
            WHERE s.ObjectTypeId = 3 AND s.ID = @CompID;
			
			SELECT @CompCatName = CCM.CategoryName,
				   @CompCatCode = CCM.CategoryCode,
				   @CompName = CM.ObjectName
			FROM   [dbo].[ComponentOption] CC WITH (NOLOCK)
				INNER JOIN	[dbo].[ComponentCategoryMas] CCM WITH (NOLOCK) ON CCM.[CatgryID] = CC.[CatgryID]
				INNER JOIN	[dbo].[SysMessages] CM WITH (NOLOCK) ON CM.ObjectTypeId = 3 AND CM.ID = CC.[CompID]
			WHERE  CC.[AttributeID] = @CommonCompAttID;

            -- Update Component Master
            UPDATE CM
            SET 
                BCNStructNo = @CommonCompNo,
                Modified_BY = @EmployeeID,
                Comp_ModifiedDt = @WorkingDate
            FROM [dbo].[ComponentMaster] CM WITH(NOLOCK)
            INNER JOIN [dbo].[BCNStructureMaster] BSM WITH(NOLOCK)
                ON BSM.BCNStructCompNo = CM.BCNStructCompNo
				AND (BSM.[IsApproved] = 0)
				AND (BSM.[IsRejected] = 0)
				AND (BSM.[IsCancelled] = 0)
            WHERE CM.ComponentID = @CommonCompAttID
              AND CM.ComponentMasterPlantID = @Location;

            -- Update Master Description Details Table
            UPDATE MDDT
            SET 
                MDD_ParamValue = @CommonCompValue,
                MDD_ParamDesc = @CommonCompValue + '~0~0'
            FROM [dbo].[MasterDescriptionDetailsTbl] MDDT WITH(NOLOCK)
            INNER JOIN [dbo].[BCNStructureMaster] BSM WITH(NOLOCK)
                ON BSM.BCNStructCompNo = MDDT.MDD_RefDocNo
            WHERE MDDT.MDD_RefCompID = @CommonCompAttID
              AND MDDT.MDD_RefParamID = @CompID;


			SELECT @Component = ISNULL(SM.ObjectName, 'Unknown Component')
			FROM [dbo].[StockParameter] SP WITH(NOLOCK)
			INNER JOIN [dbo].[SysMessages] SM WITH(NOLOCK) ON SP.StockParaId = SM.ID
			WHERE SP.TransLocation = @Location
			AND SP.StockParaId = @CompID;


			IF EXISTS (SELECT 1 
						FROM [dbo].[ComponentOption] CC WITH (NOLOCK)
						WHERE CommonAttributeFlag = 1 AND [CompID] = @CompID AND [AttributeID] = @CommonCompAttID
						AND CC.[CatgryID] = CC.[CatgryID]
			)
			BEGIN
			    SET @SysOption = 1;
			END

			IF @SysOption = 1
			BEGIN

				-- 2. Build the update log
				SET @ErrorDesc = '<h3 style=""font-family: Arial, sans-serif; color: #333;"">Common Attribute Value Updated Successfully</h3>' 
								+ '<div style=""background-color: #f9f9f9; padding: 15px; border: 1px solid #ddd; border-left: 5px solid #4CAF50; margin-bottom: 20px;"">' 
									+ '<table style=""width: 100%; border-collapse: collapse; font-family: Arial, sans-serif; font-size: 14px; color: #333;"">' 
										+ '<thead>' + '<tr style=""background-color: #f2f2f2;"">' 
											+ '<th style=""padding: 8px; border: 1px solid #ddd; text-align: left;"">Component Name</th>' 
											+ '<th style=""padding: 8px; border: 1px solid #ddd; text-align: left;"">Attribute Value</th>' 
										+ '</tr>' 
									+ '</thead>' + '<tbody>' 
									
										+ '<tr>' 
											+ '<td style=""padding: 8px; border: 1px solid #ddd;"">' + @Component + '</td>' 
											+ '<td style=""padding: 8px; border: 1px solid #ddd;"">' + @CommonCompValue + '</td>' 
										+ '</tr>' 
									
									+ '</tbody>' 
								+ '</table>' 
							+ '</div>';

				Select @ErrorDesc = @ErrorDesc + case when right(REPLACE(rtrim(ltrim(M.Item)),'µl',''),1) in ( 'L' )
									THEN '<br> For the Parameter ' + CM.ObjectName + ' Value Change is <b>MANDATORY</b>'
									else '' END 
				from @Messages M
					inner join sysmessages SM on ObjectTypeId = 3 and SM.ID = @CompID  
					inner join sysmessages CM on cm.ObjectTypeId = 3 and CM.ID = @CommonCompAttID
					WHERE REPLACE(rtrim(ltrim(M.Item)),'µl','') in ('0 L','0.0 L','0.00 L','+0 L',' 0.0 L',' 0.00 L',' 0L',' 0.0L',' 0.00L',' +0L',
																'0 M3','0.0 M3','0.00 M3','+0 M3',' 0.0 M3',' 0.00 M3',' 0M3',' 0.0M3',' 0.00M3',' +0M3',
																'0 N3','0.0 N3','0.00 N3','+0 N3',' 0.0 N3',' 0.00 N3',' 0N3',' 0.0N3',' 0.00N3',' +0N3',
																'0 CM3','0.0 CM3','0.00 CM3','+0 CM3',' 0.0 CM3',' 0.00 CM3',' 0CM3',' 0.0CM3',' 0.00CM3',' +0CM3')
					and SM.ObjectCode <> 'PAL_mthn'

				-- 3. Insert into User Logs
				INSERT INTO [dbo].[ACC_UsrGenLogTrans] 
				WITH(ROWLOCK) 
				VALUES (
						@UserID, 
						@UserName, 
						@WorkingDate, 
						@TerminalID, 
						'MasterSettings_ComponentLike_CommonComponents', 
						'Common Component Attributes for all the Components', 
						@ErrorDesc, 
						@Location
				);
			END

        END TRY

        BEGIN CATCH
            -- Trigger Error
            SELECT @ErrorDesc = Error_Message();

            EXEC sp_AddErrorLog 
                'sp_UpdateComponentAttributeValue', 
                @WorkingDate, 
                @ErrorDesc, 
                @UserName, 
                @Location, 
                @TerminalID;

            RAISERROR('Unable to Complete the Process Now, Contact Support Team', 16, -1);
        END CATCH
    END;";

            // The summary is logged only when a ComponentOption row with CommonAttributeFlag 1
            // links @CompID to @CommonCompAttID. Because it is joined with +, a NULL @Component or
            // @CommonCompValue turns the whole @ErrorDesc into NULL under the default
            // NULL-concatenation setting. @Messages items are trimmed, 'µl' is stripped, and the
            // item must match the listed zero values, with the component's ObjectCode other than
            // 'PAL_mthn'. Only matches ending in L add the MANDATORY line. For example, '0.0 L'
            // appends it, while '0.0 M3' matches but appends an empty string.
            _ListOfQuery.Add(Q);

            // The log INSERT has no column list, so its eight values depend on ACC_UsrGenLogTrans
            // keeping this column order. In CATCH the real message goes only to sp_AddErrorLog,
            // and the caller receives the fixed support text as a severity-16 error.
            return _ListOfQuery;
        }

        public static List<string> sp_UpdateCommonCompAttrib()
        {
            // In @BalBase and @CompType the WHEN clauses are tried top-down, and ABS lets negative
            // codes count as positive. For example, StockParaUOM -2 with ItemProperty 1 gives
            // 'LITRE'. NoType is tested before the MasStockDetails indicators, so NoType 1 yields
            // 3 even when the indicators alone would give 9. With the LEFT JOINs, a missing
            // StockParameter or MasStockDetails row leaves those columns NULL, and every
            // comparison on them fails.
            List<string> _Queories = new List<string>();

            // Order matters here. The lookups run first, then a ComponentMaster row is created for
            // @CompID at @Location only if it is missing, with its UOM and type taken from
            // SysMessages, StockParameter and MasStockDetails. Only after that is the HTML summary
            // built. A value of exactly '0' is rewritten as 0.000, from a cast to DECIMAL(38,3),
            // before it is stored. The updates and the log insert run only when a ComponentMaster
            // row exists for @CommonCompAttID at @Location; otherwise nothing beyond the optional
            // insert is written. When no common-attribute option exists, @ErrorDesc stays NULL and
            // ISNULL logs an empty description. The insert's MSD digit columns are read from the
            // same-named MSD_NoOfDigitsBeforeDecimalPoint and MSD_NoOfDigitsAfterDecimalPoint.
            // The ELSE branches of the CASE expressions fall back to type 1 and the unit Qty when
            // no rule matches. Because a user named SuperUser also triggers the debug PRINT, that
            // message can show up without debug mode being set.
            string Q = @"
			CREATE OR Alter PROCEDURE [dbo].[sp_UpdateCommonCompAttrib]		
				@DebugMode BIT,
				@CommonCompAttID INT,
				@CommonCompNo NVARCHAR(50),
				@CommonCompValue NVARCHAR(50) = NULL,
				@CompID INT,

				@EmployeeID INT = 1,
				@Location INT = 1,
				@WorkingDate DATETIME,
				@UserID INT,
				@UserName NVARCHAR(50) = 'SuperUser',
				@TerminalID NVARCHAR(20),

				@Messages AS [dbo].[StringArray] READONLY,

				@ObjectName nvarchar(50) = null out,
				@ObjectCode nvarchar(50) = null out,
				@CategoryName nvarchar(150) = null out,
				@CategoryCode nvarchar(50) = null out
		AS
		BEGIN
		    DECLARE @ComponentParamCode VARCHAR(50),			        
			        @Component VARCHAR(max),
			        @AttributeName VARCHAR(max),
					@BalBase VARCHAR(max),
			        @ErrorDesc NVARCHAR(2000);
    
			DECLARE @Uom AS VARCHAR(50);
		    DECLARE @CompType AS INT

			DECLARE @CompNo NVARCHAR(50);
			DECLARE @UName NVARCHAR(50);
			DECLARE @isBCN AS BIT;
			DECLARE @IsCompApproved AS BIT;
			DECLARE @CmpItemID AS INT;

			DECLARE @Sysoption as bit = 0

		    BEGIN TRY
		        SET DEADLOCK_priority low;

		        IF @Debugmode = 1
			        OR rtrim(ltrim(@username)) = 'SuperUser'
		        BEGIN
			        PRINT N'DEBUG MODE';
		        END;
					
			    select @CategoryName = CCM.CategoryName
					, @CategoryCode = CCM.CategoryCode
					, @ObjectName = CM.ObjectName
					, @ObjectCode = CM.ObjectCode
			    from [dbo].[ComponentOption] CC WITH (NOLOCK)
			    Inner Join	[dbo].[ComponentCategoryMas] CCM WITH (NOLOCK) On CCM.[CatgryID] = CC.[CatgryID]
			    Inner Join	[dbo].[SysMessages] CM WITH (NOLOCK) On CM.ObjectTypeId = 3 and CM.ID = CC.[CompID]
			    where  CC.[AttributeID] = @CommonCompAttID


				SELECT @Component = isnull(SM.ObjectName,'Unknown Component'),
			            @BalBase = Case when ABS(SP.StockParaUOM) = 1 Then 'KGS'
								when ABS(SP.StockParaUOM) = 2 AND ABS(SP.ItemProperty) = 1 Then 'LITRE'
								when ABS(SP.StockParaUOM) = 2 AND ABS(SP.ItemProperty) <> 1 Then 'KGS'
								when ABS(SP.StockParaUOM) = 3 Then 'MTRE'
								when ABS(SP.StockParaUOM) = 4 Then 'QTY' else 'QTY' END
				FROM   [dbo].[StockParameter] SP
					INNER JOIN [dbo].[SysMessages] SM with(nolock) ON SP.StockParaId = SM.ID
				WHERE  SP.TransLocation = @Location
				AND SP.StockParaId = @CompID

		        SELECT @CompType = CASE 
				                        WHEN SM.NoType = 0
					                        THEN 2
				                        WHEN SM.NoType = 1
					                        THEN 3
				                        WHEN SM.NoType = 2
					                        THEN 4
                                        WHEN MSD.MSD_LogicalCompIndicator = 1 AND MSD.MSD_PhysicalCompIndicator = 1 AND MSD.MSD_ThicknessIndicator = 0
                                                THEN 9
                                        WHEN MSD.MSD_LogicalCompIndicator = 1 AND MSD.MSD_PhysicalCompIndicator = 1 AND MSD.MSD_ThicknessIndicator = 1
                                                THEN 10
				                        ELSE 1
				                        END
						, @UOM =  Case when ((ABS(SP.StockParaUOM) = 2 OR SM.Type = '')
                                                AND ABS(SP.ItemProperty) <> 1) AND ABS(SP.PaneType) = 0
                                              Then 'KGS'
                                              When ((ABS(SP.StockParaUOM) = 2 OR SM.Type = '') AND ABS(SP.ItemProperty) = 1)
                                                AND ABS(SP.PaneType) = 0
                                              Then 'L'
                                              When ((ABS(SP.StockParaUOM) =2 OR SM.Type = ''  AND ABS(SP.ItemProperty) <> 1))
                                                AND ABS(SP.PaneType) = 1
                                              Then 'KGS'
                                              When ((ABS(SP.StockParaUOM) = 3 OR SM.Type = '0')
                                               AND ABS(SP.ItemProperty) <> 1) AND ABS(SP.PaneType) = 0
                                              Then 'M'
                                              When ((ABS(SP.StockParaUOM) = 3 OR SM.Type = '')
                                               AND ABS(SP.ItemProperty) = 1) AND ABS(SP.PaneType) = 0
                                              Then 'M3'
                                              When ((ABS(SP.StockParaUOM) = 3 OR SM.Type = '')
                                               AND ABS(SP.ItemProperty) = 1) AND ABS(SP.PaneType) = 1
                                              Then 'M'
                                              When ((ABS(SP.StockParaUOM) = 3 OR SM.Type = '')
                                               AND ABS(SP.ItemProperty) <> 1) AND ABS(SP.PaneType) = 1
                                              AND ABS(SP.ItemUOM) = 3
                                              Then 'M3'
                                              When ((ABS(SP.StockParaUOM) = 3 OR SM.Type = '')
                                               AND ABS(SP.ItemProperty) <> 1) AND ABS(SP.PaneType) = 1
                                              AND ABS(SP.ItemUOM) <> 3
                                              Then 'KGS'
                                              When (ABS(SP.StockParaUOM) = 1 OR SM.Type = '')
                                                AND ABS(SP.ItemProperty) <> 1 --AND ABS(SP.PaneType) = 0
                                              Then 'KGS'
                                              When SM.NoType IN (0,2)
                                              Then 'Qty'
                                              ELse 'Qty' End
					, @IsBCN = Case when SM.BCNStruct=1 then 1 else 0 end
		        FROM [dbo].[SysMessages] SM WITH(NOLOCK)
					left join [dbo].[StockParameter] SP WITH(NOLOCK) ON SP.StockParaId = SM.ID
					LEFT JOIN [dbo].[MasStockDetails] MSD WITH(NOLOCK) ON MSD.MSD_StockParaType = 3 AND MSD.MSD_StockParaID = SM.ID
				WHERE SM.ObjectTypeId = 3 AND SM.ID = @CompID

		        SELECT @AttributeName = ObjectName
		        FROM [SysMessages] WITH(nolock)
		        WHERE ObjectTypeId = 4
		          AND ID = @CommonCompAttID;

			IF NOT EXISTS ( Select top 1 * from [dbo].[ComponentMaster] WITH(NOLOCK) where ComponentID = @CompID and ComponentMasterPlantID = @Location )
				--AND ComponentMasterCompType IN (2,3,4,9,10)
			BEGIN
				DECLARE @MSD_NoOfDigitsBeforeDecimalPoint INT;
		        DECLARE @MSD_NoOfDigitsAfterDecimalPoint INT;

				SELECT @MSD_NoOfDigitsBeforeDecimalPoint = MSD.MSD_NoOfDigitsBeforeDecimalPoint,
						@MSD_NoOfDigitsAfterDecimalPoint = MSD.MSD_NoOfDigitsAfterDecimalPoint
				FROM [dbo].[MasStockDetails] MSD WITH(NOLOCK)
				WHERE MSD.MSD_StockParaID = @CompID
					AND MSD.MSD_StockParaType = 3
					AND MSD.MSD_LocationCode = @Location;

				INSERT INTO [dbo].[ComponentMaster] WITH (ROWLOCK)([ComponentMasterPlantID],
																[ComponentID],
																[ComponentMasterComponentValues],
																[ComponentMasterDyna_ID],
																[ComponentItemId],
																[ComponentMasterValueType],
																[ComponentMasterLessCheck],
																[ComponentMasterCompType],
																[ComponentMasterComponentUOM],
																[IsBCNStructure],
																[IsBOMItem],
																[Comp_CreatedDt],
																[Created_BY],
																[MSD_NoOfDigitsBeforeDecimalPoint],
																[MSD_NoOfDigitsAfterDecimalPoint])
				VALUES (@Location,
						@CompID,
						'N',
						1,
						'',
						'A',
						0.00,
						@CompType,
						@UOM,
						CAST(@IsBCN as INT),
						0,
						@WorkingDate,
						@EmployeeID,
						@MSD_NoOfDigitsBeforeDecimalPoint,
						@MSD_NoOfDigitsAfterDecimalPoint)

			END


--					Select @ErrorDesc = @ErrorDesc + case when LEN(RTRIM(LTRIM(REPLACE(M.Item,'µl','')))) = 8 and right(REPLACE(rtrim(ltrim(M.Item)),'µl',''),1) in ( 'L','g' )
--														THEN '<br> For the Parameter ' + @ObjectName + ' Value Change is <b>MANDATORY</b> only whole number should be <b>Allowed</b> '
--														when LEN(RTRIM(LTRIM(REPLACE(M.Item,'µl','')))) = 9 and right(REPLACE(rtrim(ltrim(M.Item)),'µl',''),1) in ( 'm' )
--														THEN '<br> For the Parameter ' + @ObjectName + ' Value Change is <b>MANDATORY</b> '
--														else '' END 
--						from @Messages M
--							inner join sysmessages SM on ObjectTypeId = 3 and SM.ID = @CompID
--						where REPLACE(rtrim(ltrim(M.Item)),'µl','') in ('0 L','0.0 L','0.00 L','+0 L',' 0.0 L',' 0.00 L',' 0L',' 0.0L',' 0.00L',' +0L',
--																		'0 G','0.0 G','0.00 G','+0 G',' 0.0 G',' 0.00 G',' 0G',' 0.0G',' 0.00G',' +0G',
--																		'0 M','0.0 M','0.00 M','+0 M',' 0.0 M',' 0.00 M',' 0M',' 0.0M',' 0.00M',' +0M')
--							and SM.ObjectCode <> 'PAL_mthn'

			IF EXISTS (SELECT 1 FROM [dbo].[ComponentOption] CC WITH (NOLOCK)
					  WHERE CommonAttributeFlag = 1 AND [CompID] = @CompID AND [AttributeID] = @CommonCompAttID)
			BEGIN
			    SET @Sysoption = 1;
			END;

			IF @Sysoption = 1
			BEGIN

				
				SET @ErrorDesc = '<h3 style=""font-family: Arial, sans-serif; color: #333;"">Common Attribute Value Updated Successfully</h3>' 
				+ '<div style=""background-color: #f9f9f9; padding: 15px; border: 1px solid #ddd; border-left: 5px solid #4CAF50; margin-bottom: 20px;"">' 
					+ '<table style=""width: 100%; border-collapse: collapse; font-family: Arial, sans-serif; font-size: 14px; color: #333;"">' 
						+ '<thead>' + '<tr style=""background-color: #f2f2f2;"">' 
							+ '<th style=""width:150px; padding: 8px; border: 1px solid #ddd; text-align: left;"">Attribute Category</th>' 
							+ '<th style=""width:150px; padding: 8px; border: 1px solid #ddd; text-align: left;"">Attribute Name</th>' 
							+ '<th style=""padding: 8px; border: 1px solid #ddd; text-align: left;"">Component Name</th>' 
							+ '<th style=""padding: 8px; border: 1px solid #ddd; text-align: left;"">Attribute Value</th>' 
						+ '</tr>' 
					+ '</thead>' + '<tbody>' 
					+ '<tr>' 
						+ '<td style=""padding: 8px; border: 1px solid #ddd;"">' + @CategoryName + ' (' + @CategoryCode + ')' + '</td>' 
						+ '<td style=""padding: 8px; border: 1px solid #ddd;"">' + @ObjectName + ' (' + @ObjectCode + ')' + '</td>' 
						+ '<td style=""padding: 8px; border: 1px solid #ddd;"">' + @Component + '</td>' 
						+ '<td style=""padding: 8px; border: 1px solid #ddd;"">' + @CommonCompValue + '</td>' 
					+ '</tr>' 
					+ '</tbody>' 
				+ '</table>' 
				+ '</div>';

			END;

		        IF ltrim(rtrim(@CommonCompValue)) = '0'
		           AND SIGN(CAST(@CommonCompValue AS DECIMAL(38, 3))) = 0
		        BEGIN
			        SET @CommonCompValue = convert(VARCHAR(50), cast(@CommonCompValue AS DECIMAL(38, 3)));
		        END

		        IF EXISTS
		        (
			        SELECT top 1 *
			        FROM [dbo].[ComponentMaster] WITH(NOLOCK)
			        WHERE ComponentID = @CommonCompAttID
				        AND ComponentMasterPlantID = @Location
		        )
		        BEGIN
			        UPDATE [dbo].[ComponentMaster] WITH(ROWLOCK)
			        SET BCNStructNo = @CommonCompNo,
				        Modified_BY = @EmployeeID,
				        Comp_ModifiedDt = @WorkingDate
			        WHERE ComponentID = @CommonCompAttID
				        AND ComponentMasterPlantID = @Location;

			        UPDATE MDDT
			        SET MDDT.MDD_ParamValue = @CommonCompValue,
				        MDDT.MDD_ParamDesc = @CommonCompValue + '~0~0'
			        FROM [dbo].[MasterDescriptionDetailsTbl] MDDT WITH(NOLOCK)
				        INNER JOIN [dbo].[BCNStructureMaster] BSM WITH(NOLOCK) ON BSM.BCNStructCompNo = MDDT.MDD_RefDocNo
			        WHERE [MDD_RefCompID] = @CommonCompAttID
				        AND MDD_RefParamID = @CompID;

			        INSERT INTO [dbo].[ACC_UsrGenLogTrans] WITH(rowlock)
			        VALUES
			        (@UserID, @UserName, @WorkingDate, @TerminalID, 'MasterSettings_ComponentLike_CommonComponents',
			         'Common Component Attributes for all the Components',
			         '' + ISNULL(@ErrorDesc, '') + '',
			         @Location);
				END
        

		    END TRY
		    BEGIN CATCH
		        /* Trigger Error */
		        SELECT @ErrorDesc = Error_Message();

		        EXEC sp_AddErrorLog 'sp_UpdateCommonCompAttrib',
							@WorkingDate,
					        @ErrorDesc,
					        @UserName,
					        @Location,
					        @TerminalID;
		        RAISERROR('Unable Complete the Process Now,Contact Supoort Team', -- Message text.  
               16, -- Severity.  
               -1 -- State.  
               );
			RETURN
		    END CATCH
		END
		";

            // Trace of @UOM: with StockParaUOM 3, ItemProperty 1, PaneType 0 and a non-empty
            // SM.Type, the first four WHENs fail and the fifth yields 'M3'. In the third WHEN, AND
            // binds tighter than OR, so it reads StockParaUOM 2 OR (empty Type AND ItemProperty
            // not 1). An empty SM.Type can satisfy the KGS and L branches whatever StockParaUOM
            // holds. The digit counts are declared inside the insert block and stay NULL when
            // MasStockDetails has no row for @Location.
            _Queories.Add(Q);

            // The final ComponentMaster UPDATE in this procedure has no BCNStructureMaster join,
            // so it applies whatever the structure's approval state. After trimming, ' 0 ' is also
            // rewritten to '0.000', while '0.0' is stored unchanged. A NULL in any HTML piece
            // (category, object, component or value) makes @ErrorDesc NULL, which ISNULL then logs
            // as an empty description. The CATCH logs through sp_AddErrorLog, raises the generic
            // error and returns.
            return _Queories;
        }

        public static List<string> sp_InsComponentOption()
        {
            // @priority keeps its initial 4096 when no ComponentCategoryMas row has @CategoryCode
            // or when that code matches no WHEN. For example, 'SIZE' gives 16384 and 'PAINT' gives
            // 65536. The attribute name comes from SysMessages with ObjectTypeId 3, and the
            // parameter code is the SysCode of the ObjectTypeId 2 row for @CompID. @ObjectUOMValue
            // maps CodeMasId 1 to 4 onto KGS, L, M and QTY, and any other value to QTY.
            List<string> _ListOfQuery = new List<string>();


            // If the @CompID and @CommonCompAttID pair already exists, nothing is inserted or
            // logged and no error is raised. INSERT ... SELECT writes one row per
            // ComponentCategoryMas row carrying @CategoryCode and takes CatgryID from it. When no
            // category row matches, zero rows are inserted, yet the success message is still
            // logged. @EmployeeID fills CreatedBy, ModifiedBy and Created_By, @WorkingDate fills
            // both dates, and BatchNumbering is fixed at 1.
            string Q = @"CREATE OR ALTER PROCEDURE [dbo].[sp_InsComponentOption]	
	@DebugMode BIT,

		@CommonCompAttID INT,
		@CommonCompValue NVARCHAR(50) = NULL,
		@CommonCompNo NVARCHAR(50),
		@CommonAttributeFlag INT,
		@CompID INT,
		@CategoryCode NVARCHAR(50),

		@AttributeParamDynaId INT,
		@AttributeParamType INT,
		@AttributeOrderBy INT,
		@AttributeMandatory BIT,
		@Active BIT,

		@IsBCN BIT,
		@IsQCValue BIT,

		@EmployeeID INT = 1,
		@Location INT = 1,
		@WorkingDate DATETIME,
		@UserID INT,
		@UserName NVARCHAR(50) = 'SuperUser',
		@TerminalID NVARCHAR(20)
	
AS
BEGIN
    -- Variable declarations
    DECLARE @Component VARCHAR(MAX);
    DECLARE @CatCode NVARCHAR(50);
    DECLARE @catParam VARCHAR(MAX);
    DECLARE @ErrorDesc NVARCHAR(2000);
    DECLARE @SpocMail VARCHAR(MAX);
    DECLARE @ObjectUOM VARCHAR(50);
    DECLARE @ObjectUOMValue NVARCHAR(50);
	DECLARE @ComponentParamCode VARCHAR(50)
	DECLARE @CommonCompAttName  VARCHAR(MAX)
	DECLARE @priority INT = 4096
	DECLARE @CatgryID INT;

    BEGIN TRY
        -- Initialize error handling
        SET DEADLOCK_PRIORITY LOW;

        IF @DebugMode = 1 OR RTRIM(LTRIM(@UserName)) = 'SuperUser'
        BEGIN
            PRINT N'DEBUG MODE';
        END;

        -- Fetch group head based on context
		  SELECT @priority = CASE
			 WHEN CATEGORYCODE = 'STRUC' THEN 8192
			 WHEN CATEGORYCODE = 'STRUC' THEN 8192
			 WHEN CATEGORYCODE = 'SIZE' THEN 16384
			 WHEN CATEGORYCODE = 'CONST' THEN 32768
			 WHEN CATEGORYCODE = 'PAINT' THEN 65536
			 ELSE 4096
			 END
		 FROM [dbo].[ComponentCategoryMas] WITH (NOLOCK)
		 WHERE CategoryCode = @CategoryCode

        -- Fetch component master details
        SELECT @CommonCompAttName = ObjectName,
		@ObjectUOM = CodeMasId,
		@ObjectUOMValue = Case when CodeMasId = 1 Then 'KGS'
								when CodeMasId = 2 Then 'L'
								when CodeMasId = 3 Then 'M'
								when CodeMasId = 4 Then 'QTY' else 'QTY' END
        FROM [dbo].[SysMessages] WITH (NOLOCK)
        WHERE ObjectTypeId = 3 AND ID = @CommonCompAttID;

		SELECT @ComponentParamCode = SysCode
        FROM [dbo].[SysMessages] WITH (NOLOCK)
        WHERE ObjectTypeId = 2 AND ID = @CompID;

		If NOT EXISTS (SELECT TOP 1 1 
				FROM [dbo].[COMPONENTOPTION] WITH(NOLOCK)
				where [CompID] = @CompID and [AttributeID] = @CommonCompAttID)
		BEGIN

			INSERT INTO [dbo].[COMPONENTOPTION] (
				[CompID]
				,[CompIDPriority]
				,[AttributeID]
				,[CatgryID]
				,[AttributeParamDynaId]
				,[AttributeParamType]
				,[AttributeOrderBy]
				,[AttributeMandatory]
				,[Active]
				,[CreatedBy]
				,[DateCreated]
				,[ModifiedBy]
				,[DateModified]
				,[IsDeleted]
				,[BatchNumbering]
				,[AutomaticApp]
				,[ManualApp]
				,[VendorStockParaID]
				,[AttributeParamMasType]
				,[BCNStructure]
				,[BCNAllowEdit]
				,[CommonAttributeFlag]
				,[IsQCValue]
				,[Created_By])
			(Select
				@CompID,
				@priority,
				@CommonCompAttID,
				[CatgryID],
				@AttributeParamDynaId,
				@AttributeParamType,
				@AttributeOrderBy,
				@AttributeMandatory,
				@Active,
				@EmployeeID,
				@WorkingDate,
				@EmployeeID,
				@WorkingDate,
				0,
				1,
				0,
				0,
				0,
				0,
				@IsBCN,
				0,
				@CommonAttributeFlag,
				@IsQCValue,
				@EmployeeID
				From [dbo].[ComponentCategoryMas] WITH (NOLOCK)
				where CategoryCode = @CategoryCode)

			SET @ErrorDesc = 'Component Option Created for the Component ' + CAST(@CommonCompAttName AS VARCHAR) + ' Successfully for the Parameter ' + CAST(@ComponentParamCode AS VARCHAR)
			 
			 INSERT INTO [dbo].[ACC_UsrGenLogTrans]
			        WITH(rowlock)
			           VALUES(@UserID, @UserName, @WorkingDate, @TerminalID, 'MasterSettings_ComponentLike_CommonComponents', 'Common Component Attributes for all the Components', @ErrorDesc, @Location)

		END

    END TRY

    BEGIN CATCH
        -- Trigger Error
        SELECT @ErrorDesc = Error_Message();

        EXEC sp_AddErrorLog 
            'sp_InsComponentOption', 
            @WorkingDate, 
            @ErrorDesc, 
            @UserName, 
            @Location, 
            @TerminalID;

        RAISERROR('Unable to Complete the Process Now, Contact Support Team', 16, -1);
    END CATCH
END;";

            // CAST to VARCHAR without a length keeps only the first 30 characters, so a
            // 40-character attribute name is cut to 30 in the log message. A NULL name or
            // parameter code makes the whole message NULL. The log INSERT relies on column order,
            // and the CATCH behaves as in the other two procedures.
            _ListOfQuery.Add(Q);

            return _ListOfQuery;
        }

    }
}
