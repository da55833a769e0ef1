/*
 * Computes and stores the weight of a support component occurrence. EvaluateWeightCG reads four
 * values: the minimum length from the catalog part that the occurrence is made from, the actual
 * length from the occurrence, and the dry and water weights from the catalog part. It then writes
 * the total weight, with the centre of gravity at the origin. Subclasses choose which two length
 * properties are read by overriding the name properties.
 */
using System;
using System.Reflection;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Common.Middle.Services;
using Ingr.SP3D.ReferenceData.Middle;
using Ingr.SP3D.Support.Middle;

namespace DRALAVIK.S3D.Content.Support.Symbols
{

    public abstract class DralavikHangerComponentSymbolDefinitionWeight : DralavikHangerComponentSymbolDefinition, ICustomWeightCG
    {
        protected virtual string NameOfLengthMin { get; } = "L_MIN";
        protected virtual string NameOfLength { get; } = "L";

        public void EvaluateWeightCG(BusinessObject oPartOccurence)
        {
            Common.mylog("(" + GetType().Name + ") - " + MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name);
            // Takes the first target of the madeFrom relationship. This line is not inside a try,
            // so an occurrence without that relationship throws out of the method.
            var _Part = (Part)oPartOccurence.GetRelationship("madeFrom", "part").TargetObjects[0];
            // A read that throws keeps the initial value (0 or 1). A read that returns null gives
            // 0 instead.
            double L_MIN = 0; try { L_MIN = ((PropertyValueDouble)_Part.GetPropertyValue(CatalogPartLiIntfName, NameOfLengthMin))?.PropValue ?? 0; } catch { }
            double L = 1; try { L = ((PropertyValueDouble)oPartOccurence.GetPropertyValue(OccurenceLiIntfName, NameOfLength))?.PropValue ?? 0; } catch { }
            double DW = 0; try { DW = ((PropertyValueDouble)_Part.GetPropertyValue("IJCatalogWtAndCG", "DryWeight"))?.PropValue ?? 0; } catch { }
            double WW = 1; try { WW = ((PropertyValueDouble)_Part.GetPropertyValue("IJCatalogWtAndCG", "WaterWeight"))?.PropValue ?? 0; } catch (Exception) { }
            // With a dry weight below 0.0001 the total is WW·L. Otherwise it is DW plus WW for the
            // length beyond L_MIN. For example, DW=5, WW=2, L=1.5 and L_MIN=0.5 give 5+2·1.0=7.
            double TotalWeight = DW < 0.0001 ? WW * L : DW + WW * (L - L_MIN);
            double x = 0, y = 0, z = 0;
            ((SupportComponent)oPartOccurence).SetWeightAndCOG(TotalWeight, x, y, z);
        }

    }
}
