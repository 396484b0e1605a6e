-- Filas de los catálogos que ningún endpoint escribe. Los ids son fijos, así que cargarlo otra
-- vez no repite filas.

INSERT IGNORE INTO actividades_laborales (id_actividad_laboral, nombre) VALUES
    (1, 'Empleado'),
    (2, 'Negocio propio'),
    (3, 'Profesionista independiente'),
    (4, 'Jubilado');

INSERT IGNORE INTO bancos (id_bancos, nombre, razon_social) VALUES
    (1, 'Banco del Norte', 'Banco del Norte, S.A., Institución de Banca Múltiple'),
    (2, 'Banco del Centro', 'Banco del Centro, S.A., Institución de Banca Múltiple'),
    (3, 'Banco del Pacífico', 'Banco del Pacífico, S.A., Institución de Banca Múltiple');

INSERT IGNORE INTO estado_civil (id_estado_civil, nombre) VALUES
    (1, 'Soltero'),
    (2, 'Casado'),
    (3, 'Divorciado'),
    (4, 'Viudo'),
    (5, 'Unión libre');

INSERT IGNORE INTO estados (id_estados, nombre) VALUES
    (1, 'Ciudad de México'),
    (2, 'Jalisco'),
    (3, 'Nuevo León'),
    (4, 'Puebla');

-- Estatus de una captura: 1 pendiente (toda captura nueva), 3 aprobada.
INSERT IGNORE INTO estatus (id_estatus, nombre) VALUES
    (1, 'Pendiente'),
    (2, 'En proceso'),
    (3, 'Aprobada'),
    (4, 'Rechazada');

INSERT IGNORE INTO grado_estudios (id_grado_estudios, nombre) VALUES
    (1, 'Primaria'),
    (2, 'Secundaria'),
    (3, 'Preparatoria'),
    (4, 'Licenciatura'),
    (5, 'Posgrado');

INSERT IGNORE INTO productos (id_productos, nombre, activo) VALUES
    (1, 'Tarjeta de crédito clásica', 1),
    (2, 'Tarjeta de crédito oro', 1),
    (3, 'Tarjeta de crédito platino', 1),
    (4, 'Crédito personal', 0);

INSERT IGNORE INTO codigos_postales (id_codigo_postal, cp, colonia, municipio, id_estados) VALUES
    (1, '06700', 'Roma Norte', 'Cuauhtémoc', 1),
    (2, '06760', 'Roma Sur', 'Cuauhtémoc', 1),
    (3, '44100', 'Centro', 'Guadalajara', 2),
    (4, '44100', 'Guadalajara Centro', 'Guadalajara', 2),
    (5, '64000', 'Monterrey Centro', 'Monterrey', 3),
    (6, '72000', 'Centro', 'Puebla', 4);

INSERT IGNORE INTO vistas (id_vista, nombre_vista, activo) VALUES
    (1, 'Usuarios', 1),
    (2, 'Roles', 1),
    (3, 'Captura', 1),
    (4, 'Reportes', 1),
    (5, 'Referidos', 1);
