/*
 * Holds its own copy of a characteristic, its assigned element and its element list, and shows
 * them in a property grid. The constructor creates new CaracteristicaDL and ElementoDL objects and
 * copies the listed fields into them one by one. This means the wrapper does not share the
 * characteristic, element or list objects it was given. DeepCopy passes the held characteristic
 * and its own element list back through that constructor to make another separate copy.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace NorveVia.InterfazUsuario
{
    public class cGridDefinicionMaterialUI
    {
        /// <summary>
        /// Built by the constructor, but the Caracteristica setter can replace it with any object,
        /// including null, without copying.
        /// </summary>
        private CaracteristicaDL _caracteristica;


        /// <summary>
        /// Reads Caracteristica.Elementos, so Caracteristica must not be null. If the first copy
        /// was made from a null or empty list, Elementos holds whatever a new CaracteristicaDL
        /// starts with, and that value is passed on here.
        /// </summary>
        public cGridDefinicionMaterialUI DeepCopy()
        {
            return new cGridDefinicionMaterialUI(Caracteristica,Caracteristica.Elementos);
        }


        /// <summary>
        /// pCaracteristica must not be null. Its own Elementos list is not read; the copied
        /// elements come only from pLstElementos.
        /// </summary>
        public cGridDefinicionMaterialUI(CaracteristicaDL pCaracteristica, List<ElementoDL> pLstElementos)
        {
            _caracteristica = new CaracteristicaDL();
            _caracteristica.ID_Caracteristica = pCaracteristica.ID_Caracteristica;
            _caracteristica.ModificadoPor = pCaracteristica.ModificadoPor;
            _caracteristica.Nombre_Caracteristica = pCaracteristica.Nombre_Caracteristica;
            _caracteristica.Orden_Caracteristica = pCaracteristica.Orden_Caracteristica;

            // With no assigned element, the copy keeps the default ElementoAsignado of a new
            // CaracteristicaDL.
            if (pCaracteristica.ElementoAsignado != null)
            {
                _caracteristica.ElementoAsignado = new ElementoDL();
                _caracteristica.ElementoAsignado.Cubierta = pCaracteristica.ElementoAsignado.Cubierta;
                _caracteristica.ElementoAsignado.ID_Caracteristica = pCaracteristica.ElementoAsignado.ID_Caracteristica;
                _caracteristica.ElementoAsignado.ID_Elemento = pCaracteristica.ElementoAsignado.ID_Elemento;
                _caracteristica.ElementoAsignado.ID_Material = pCaracteristica.ElementoAsignado.ID_Material;
                _caracteristica.ElementoAsignado.ModificadoPor = pCaracteristica.ElementoAsignado.ModificadoPor;
                _caracteristica.ElementoAsignado.Orden = pCaracteristica.ElementoAsignado.Orden;
                _caracteristica.ElementoAsignado.ValNumCaracteristica = pCaracteristica.ElementoAsignado.ValNumCaracteristica;
                _caracteristica.ElementoAsignado.ValTXTCaracteristica = pCaracteristica.ElementoAsignado.ValTXTCaracteristica;
            }

            // A null or empty list leaves Elementos unset instead of creating an empty list.
            if (pLstElementos != null && pLstElementos.Count > 0)
            {
                _caracteristica.Elementos = new List<ElementoDL>();
                foreach (ElementoDL item in pLstElementos)
                {
                    ElementoDL elementoNuevo = new ElementoDL();
                    elementoNuevo.Cubierta = item.Cubierta;
                    elementoNuevo.ID_Caracteristica = item.ID_Caracteristica;
                    elementoNuevo.ID_Elemento = item.ID_Elemento;
                    elementoNuevo.ID_Material = item.ID_Material;
                    elementoNuevo.ModificadoPor = item.ModificadoPor;
                    elementoNuevo.Orden = item.Orden;
                    elementoNuevo.ValNumCaracteristica = item.ValNumCaracteristica;
                    elementoNuevo.ValTXTCaracteristica = item.ValTXTCaracteristica;
                    _caracteristica.Elementos.Add(elementoNuevo);
                }
            }
            
        }



        #region PROPERTY_GRID

        [DisplayName("Característica")]
        public String NombreCaracteristica
        {
            get
            {
                // Returns an empty string instead of failing when the Caracteristica setter has
                // stored null.
                String _nombreCaracteristica = String.Empty;
                if (_caracteristica != null)
                {
                    _nombreCaracteristica = _caracteristica.Nombre_Caracteristica;
                }
                return _nombreCaracteristica;
            }
        }



        public CaracteristicaDL Caracteristica
        {
            get { return _caracteristica; }
            set { _caracteristica = value; }
        }

        #endregion
    }
}
