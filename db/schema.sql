-- Tablas y procedimientos de la API de la oficina de ventas (MariaDB).
-- Cada procedimiento recibe exactamente los parámetros que su contexto en src/Context envía
-- (AddWithValue) y devuelve las columnas que ese contexto lee (reader["..."]).
-- Las banderas (activo, bloqueado, ...) son INT con 1 = sí: MySql.Data lee TINYINT(1) como True,
-- y los contextos comparan el texto de la columna con "1".
-- Las fechas llegan como texto, por ejemplo '2021/01/01 00:00:00', y se reciben como DATETIME.
-- Se puede cargar otra vez: las tablas se conservan y los procedimientos se reemplazan.

-- Catálogos (db/seed.sql los llena)
CREATE TABLE IF NOT EXISTS actividades_laborales (
    id_actividad_laboral INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS bancos (
    id_bancos INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(100) NOT NULL,
    razon_social VARCHAR(200) NOT NULL
);

CREATE TABLE IF NOT EXISTS estado_civil (
    id_estado_civil INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS estados (
    id_estados INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS estatus (
    id_estatus INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS grado_estudios (
    id_grado_estudios INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS productos (
    id_productos INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(100) NOT NULL,
    activo INT NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS codigos_postales (
    id_codigo_postal INT AUTO_INCREMENT PRIMARY KEY,
    cp VARCHAR(5) NOT NULL,
    colonia VARCHAR(150) NOT NULL,
    municipio VARCHAR(150) NOT NULL,
    id_estados INT NOT NULL,
    KEY (cp),
    FOREIGN KEY (id_estados) REFERENCES estados (id_estados)
);

CREATE TABLE IF NOT EXISTS vistas (
    id_vista INT AUTO_INCREMENT PRIMARY KEY,
    nombre_vista VARCHAR(100) NOT NULL,
    activo INT NOT NULL DEFAULT 1
);

-- Administración
CREATE TABLE IF NOT EXISTS sucursales (
    id_sucursales INT AUTO_INCREMENT PRIMARY KEY,
    nombre_sucursal VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS puestos (
    id_puesto INT AUTO_INCREMENT PRIMARY KEY,
    puesto VARCHAR(100) NOT NULL,
    activo INT NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS roles (
    id_rol INT AUTO_INCREMENT PRIMARY KEY,
    rol VARCHAR(100) NOT NULL,
    activo INT NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS rol_vistas (
    id_rol INT NOT NULL,
    id_vista INT NOT NULL,
    PRIMARY KEY (id_rol, id_vista),
    FOREIGN KEY (id_rol) REFERENCES roles (id_rol),
    FOREIGN KEY (id_vista) REFERENCES vistas (id_vista)
);

-- clave guarda lo que da CryptoSecurity.EncryptString (Base64, distingue mayúsculas).
-- intentos cuenta las claves erróneas seguidas; bloqueado = 1 al llegar a tres.
CREATE TABLE IF NOT EXISTS usuarios (
    id_usuario INT AUTO_INCREMENT PRIMARY KEY,
    usuario VARCHAR(50) NOT NULL UNIQUE,
    clave VARCHAR(255) NOT NULL,
    nombre VARCHAR(100),
    apellido_paterno VARCHAR(100),
    apellido_materno VARCHAR(100),
    correo_electronico VARCHAR(150),
    id_puesto INT NOT NULL,
    id_rol INT NOT NULL,
    id_sucursales INT NOT NULL,
    activo INT NOT NULL DEFAULT 1,
    intentos INT NOT NULL DEFAULT 0,
    bloqueado INT NOT NULL DEFAULT 0,
    FOREIGN KEY (id_puesto) REFERENCES puestos (id_puesto),
    FOREIGN KEY (id_rol) REFERENCES roles (id_rol),
    FOREIGN KEY (id_sucursales) REFERENCES sucursales (id_sucursales)
);

-- La sucursal de un referido es la de su capturista.
CREATE TABLE IF NOT EXISTS referidos (
    id_referidos INT AUTO_INCREMENT PRIMARY KEY,
    nombres VARCHAR(100),
    apellido_paterno VARCHAR(100),
    apellido_materno VARCHAR(100),
    celular VARCHAR(20),
    capturista INT NOT NULL,
    fecha_captura DATETIME NOT NULL,
    FOREIGN KEY (capturista) REFERENCES usuarios (id_usuario)
);

-- Capturas: el registro de cada solicitante. capturista es el usuario que la tomó (NULL: ninguno) y
-- validador el que la procesó; la sucursal de una captura es la de su capturista.
-- id_estatus sigue el catálogo estatus: 1 pendiente (toda captura nueva), 3 aprobada.
CREATE TABLE IF NOT EXISTS capturas (
    id_captura INT AUTO_INCREMENT PRIMARY KEY,
    folio VARCHAR(50),
    nombre VARCHAR(200),
    cuenta INT,
    producto_up VARCHAR(100),
    correo VARCHAR(150),
    celular VARCHAR(20),
    telefono_fijo VARCHAR(20),
    telefono_trabajo VARCHAR(20),
    fecha_captura DATETIME NOT NULL,
    costo VARCHAR(50),
    flag_actividad VARCHAR(50),
    banco_emisor VARCHAR(100),
    condicion_tdc_adicional VARCHAR(100),
    seg_revolvencia VARCHAR(100),
    saldo INT,
    propension VARCHAR(50),
    antiguedad INT,
    limite_credito INT,
    incremento INT,
    adicional INT NOT NULL DEFAULT 0,
    comentario VARCHAR(500),
    msi VARCHAR(50),
    agendado INT NOT NULL DEFAULT 0,
    id_estatus INT NOT NULL,
    tipo_base VARCHAR(50),
    fecha_sanitizacion DATETIME,
    fecha_capturista DATETIME,
    capturista INT,
    -- Datos del solicitante que leen los reportes y que ningún endpoint escribe.
    nombres VARCHAR(100),
    apellido_paterno VARCHAR(100),
    apellido_materno VARCHAR(100),
    fecha_nacimiento DATE,
    rfc VARCHAR(13),
    id_estado_civil INT,
    id_grado_estudios INT,
    lugar_nacimiento VARCHAR(100),
    calle VARCHAR(150),
    numero_exterior VARCHAR(20),
    numero_interior VARCHAR(20),
    colonia VARCHAR(150),
    id_estados INT,
    localidad VARCHAR(150),
    codigo_postal VARCHAR(5),
    id_bancos INT,
    referencia_tdc VARCHAR(50),
    referencia_credito_hipotecario INT NOT NULL DEFAULT 0,
    referencia_credito_auto INT NOT NULL DEFAULT 0,
    id_productos INT,
    referencia VARCHAR(200),
    ingreso_mensual INT,
    referencia_dratarel VARCHAR(50),
    folio_fico VARCHAR(50),
    pendiente VARCHAR(200),
    comentarios VARCHAR(500),
    id_actividad_laboral INT,
    codigo_postal_laboral VARCHAR(5),
    dependientes_economicos INT,
    asistencia INT NOT NULL DEFAULT 0,
    validador INT,
    fecha_validador DATETIME,
    FOREIGN KEY (id_estatus) REFERENCES estatus (id_estatus),
    FOREIGN KEY (capturista) REFERENCES usuarios (id_usuario),
    FOREIGN KEY (validador) REFERENCES usuarios (id_usuario),
    FOREIGN KEY (id_estado_civil) REFERENCES estado_civil (id_estado_civil),
    FOREIGN KEY (id_grado_estudios) REFERENCES grado_estudios (id_grado_estudios),
    FOREIGN KEY (id_estados) REFERENCES estados (id_estados),
    FOREIGN KEY (id_bancos) REFERENCES bancos (id_bancos),
    FOREIGN KEY (id_productos) REFERENCES productos (id_productos),
    FOREIGN KEY (id_actividad_laboral) REFERENCES actividades_laborales (id_actividad_laboral)
);

-- Productos que un usuario (el capturista o el validador) registró para una captura.
CREATE TABLE IF NOT EXISTS captura_productos (
    id_captura_productos INT AUTO_INCREMENT PRIMARY KEY,
    captura INT NOT NULL,
    usuario INT NOT NULL,
    producto INT NOT NULL,
    fecha DATETIME NOT NULL,
    FOREIGN KEY (captura) REFERENCES capturas (id_captura),
    FOREIGN KEY (usuario) REFERENCES usuarios (id_usuario),
    FOREIGN KEY (producto) REFERENCES productos (id_productos)
);

DELIMITER $$

-- Catálogos
CREATE OR REPLACE PROCEDURE sp_obtiene_actividades_laborales()
BEGIN
    SELECT id_actividad_laboral, nombre FROM actividades_laborales ORDER BY id_actividad_laboral;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_bancos()
BEGIN
    SELECT id_bancos, nombre, razon_social FROM bancos ORDER BY id_bancos;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_estado_civil()
BEGIN
    SELECT id_estado_civil, nombre FROM estado_civil ORDER BY id_estado_civil;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_estados()
BEGIN
    SELECT id_estados, nombre FROM estados ORDER BY id_estados;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_estatus()
BEGIN
    SELECT id_estatus, nombre FROM estatus ORDER BY id_estatus;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_grado_estudios()
BEGIN
    SELECT id_grado_estudios, nombre FROM grado_estudios ORDER BY id_grado_estudios;
END$$

-- Todos los productos, también los inactivos.
CREATE OR REPLACE PROCEDURE sp_obtiene_productos()
BEGIN
    SELECT id_productos, nombre, activo FROM productos ORDER BY id_productos;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_vistas()
BEGIN
    SELECT id_vista, nombre_vista FROM vistas ORDER BY id_vista;
END$$

-- Cada colonia del código postal, con su estado y municipio.
CREATE OR REPLACE PROCEDURE sp_busca_por_cp(IN p_cp VARCHAR(5))
BEGIN
    SELECT cp.colonia, e.nombre AS estado, cp.municipio
    FROM codigos_postales cp
    JOIN estados e ON e.id_estados = cp.id_estados
    WHERE cp.cp = p_cp
    ORDER BY cp.colonia;
END$$

-- Sucursales
CREATE OR REPLACE PROCEDURE sp_obtiene_sucursales()
BEGIN
    SELECT id_sucursales, nombre_sucursal FROM sucursales ORDER BY id_sucursales;
END$$

CREATE OR REPLACE PROCEDURE sp_inserta_sucursales(IN p_nombre_sucursal VARCHAR(100))
BEGIN
    INSERT INTO sucursales (nombre_sucursal) VALUES (p_nombre_sucursal);
END$$

CREATE OR REPLACE PROCEDURE sp_actualiza_sucursal(IN p_id_sucursales INT, IN p_nombre_sucursal VARCHAR(100))
BEGIN
    UPDATE sucursales SET nombre_sucursal = p_nombre_sucursal WHERE id_sucursales = p_id_sucursales;
END$$

-- Puestos: p_id_puesto = 0 lista todos.
CREATE OR REPLACE PROCEDURE sp_obtiene_puestos(IN p_id_puesto INT)
BEGIN
    SELECT id_puesto, puesto, activo FROM puestos
    WHERE p_id_puesto = 0 OR id_puesto = p_id_puesto
    ORDER BY id_puesto;
END$$

CREATE OR REPLACE PROCEDURE sp_inserta_puestos(IN p_puesto VARCHAR(100))
BEGIN
    INSERT INTO puestos (puesto) VALUES (p_puesto);
END$$

CREATE OR REPLACE PROCEDURE sp_actualiza_puestos(IN p_id_puesto INT, IN p_puesto VARCHAR(100), IN p_activo INT)
BEGIN
    UPDATE puestos SET puesto = p_puesto, activo = p_activo WHERE id_puesto = p_id_puesto;
END$$

-- Roles y vistas: p_id_rol = 0 lista todos.
CREATE OR REPLACE PROCEDURE sp_obtiene_roles(IN p_id_rol INT)
BEGIN
    SELECT id_rol, rol, activo FROM roles
    WHERE p_id_rol = 0 OR id_rol = p_id_rol
    ORDER BY id_rol;
END$$

-- Responde el id_rol del rol nuevo.
CREATE OR REPLACE PROCEDURE sp_inserta_rol(IN p_rol VARCHAR(100))
BEGIN
    INSERT INTO roles (rol) VALUES (p_rol);
    SELECT LAST_INSERT_ID() AS id_rol;
END$$

CREATE OR REPLACE PROCEDURE sp_actualiza_roles(IN p_id_rol INT, IN p_rol VARCHAR(100), IN p_activo INT)
BEGIN
    UPDATE roles SET rol = p_rol, activo = p_activo WHERE id_rol = p_id_rol;
END$$

-- Un par repetido lo rechaza la llave primaria.
CREATE OR REPLACE PROCEDURE sp_inserta_rol_vista(IN p_id_rol INT, IN p_id_vista INT)
BEGIN
    INSERT INTO rol_vistas (id_rol, id_vista) VALUES (p_id_rol, p_id_vista);
END$$

CREATE OR REPLACE PROCEDURE sp_elimina_rol_vista(IN p_id_rol INT, IN p_id_vista INT)
BEGIN
    DELETE FROM rol_vistas WHERE id_rol = p_id_rol AND id_vista = p_id_vista;
END$$

CREATE OR REPLACE PROCEDURE sp_obtiene_vistas_por_rol(IN p_id_rol INT)
BEGIN
    SELECT id_rol, id_vista FROM rol_vistas WHERE id_rol = p_id_rol ORDER BY id_vista;
END$$

-- Usuarios
-- Códigos de resultado de sp_logeo:
--   0 el usuario no existe
--   1 acceso correcto (borra la cuenta de intentos fallidos)
--   2 clave incorrecta (suma un intento fallido)
--   3 usuario bloqueado: la tercera clave incorrecta seguida lo bloquea, y sigue bloqueado hasta
--     sp_desbloquea_usuario
--   4 usuario inactivo
-- usuario, id_rol, id_usuario e id_sucursales solo llevan datos con resultado 1; si no, '' y 0.
CREATE OR REPLACE PROCEDURE sp_logeo(IN p_usuario VARCHAR(50), IN p_clave VARCHAR(255))
BEGIN
    DECLARE v_id_usuario INT;
    DECLARE v_clave VARCHAR(255);
    DECLARE v_activo INT;
    DECLARE v_intentos INT;
    DECLARE v_bloqueado INT;
    DECLARE v_resultado INT;
    DECLARE v_mensaje VARCHAR(100);

    SELECT id_usuario, clave, activo, intentos, bloqueado
    INTO v_id_usuario, v_clave, v_activo, v_intentos, v_bloqueado
    FROM usuarios WHERE usuario = p_usuario;

    IF v_id_usuario IS NULL THEN
        SET v_resultado = 0, v_mensaje = 'El usuario no existe';
    ELSEIF v_activo <> 1 THEN
        SET v_resultado = 4, v_mensaje = 'El usuario está inactivo';
    ELSEIF v_bloqueado = 1 THEN
        SET v_resultado = 3, v_mensaje = 'El usuario está bloqueado';
    ELSEIF BINARY v_clave <> p_clave THEN
        SET v_intentos = v_intentos + 1;
        UPDATE usuarios SET intentos = v_intentos, bloqueado = IF(v_intentos >= 3, 1, 0)
        WHERE id_usuario = v_id_usuario;
        IF v_intentos >= 3 THEN
            SET v_resultado = 3, v_mensaje = 'El usuario está bloqueado';
        ELSE
            SET v_resultado = 2, v_mensaje = 'Clave incorrecta';
        END IF;
    ELSE
        UPDATE usuarios SET intentos = 0 WHERE id_usuario = v_id_usuario;
        SET v_resultado = 1, v_mensaje = 'Acceso correcto';
    END IF;

    SELECT v_resultado AS resultado, v_mensaje AS mensaje,
           IF(v_resultado = 1, u.usuario, '') AS usuario,
           IF(v_resultado = 1, u.id_rol, 0) AS id_rol,
           IF(v_resultado = 1, u.id_usuario, 0) AS id_usuario,
           IF(v_resultado = 1, u.id_sucursales, 0) AS id_sucursales
    FROM (SELECT 1) AS uno
    LEFT JOIN usuarios u ON u.id_usuario = v_id_usuario;
END$$

-- p_id_usuario = 0 lista todos. La clave no se devuelve.
CREATE OR REPLACE PROCEDURE sp_obtiene_usuarios(IN p_id_usuario INT)
BEGIN
    SELECT id_usuario, usuario, nombre, apellido_paterno, apellido_materno, correo_electronico,
           id_puesto, id_rol, activo, id_sucursales
    FROM usuarios
    WHERE p_id_usuario = 0 OR id_usuario = p_id_usuario
    ORDER BY id_usuario;
END$$

CREATE OR REPLACE PROCEDURE sp_inserta_usuario(
    IN p_usuario VARCHAR(50), IN p_clave VARCHAR(255), IN p_nombre VARCHAR(100),
    IN p_apellido_paterno VARCHAR(100), IN p_apellido_materno VARCHAR(100),
    IN p_correo_electronico VARCHAR(150), IN p_id_puesto INT, IN p_id_rol INT, IN p_id_sucursales INT)
BEGIN
    INSERT INTO usuarios (usuario, clave, nombre, apellido_paterno, apellido_materno,
                          correo_electronico, id_puesto, id_rol, id_sucursales)
    VALUES (p_usuario, p_clave, p_nombre, p_apellido_paterno, p_apellido_materno,
            p_correo_electronico, p_id_puesto, p_id_rol, p_id_sucursales);
END$$

CREATE OR REPLACE PROCEDURE sp_actualiza_usuario(
    IN p_id_usuario INT, IN p_usuario VARCHAR(50), IN p_clave VARCHAR(255), IN p_nombre VARCHAR(100),
    IN p_apellido_paterno VARCHAR(100), IN p_apellido_materno VARCHAR(100),
    IN p_correo_electronico VARCHAR(150), IN p_id_puesto INT, IN p_id_rol INT, IN p_activo INT,
    IN p_id_sucursales INT)
BEGIN
    UPDATE usuarios
    SET usuario = p_usuario, clave = p_clave, nombre = p_nombre,
        apellido_paterno = p_apellido_paterno, apellido_materno = p_apellido_materno,
        correo_electronico = p_correo_electronico, id_puesto = p_id_puesto, id_rol = p_id_rol,
        activo = p_activo, id_sucursales = p_id_sucursales
    WHERE id_usuario = p_id_usuario;
END$$

CREATE OR REPLACE PROCEDURE sp_desbloquea_usuario(IN p_id_usuario INT)
BEGIN
    UPDATE usuarios SET bloqueado = 0, intentos = 0 WHERE id_usuario = p_id_usuario;
END$$

CREATE OR REPLACE PROCEDURE sp_usuario_activo(IN p_id_usuario INT)
BEGIN
    SELECT activo FROM usuarios WHERE id_usuario = p_id_usuario;
END$$

-- Referidos: fecha_captura es la hora de la inserción.
CREATE OR REPLACE PROCEDURE sp_inserta_referidos(
    IN p_nombres VARCHAR(100), IN p_apellido_paterno VARCHAR(100), IN p_apellido_materno VARCHAR(100),
    IN p_celular VARCHAR(20), IN p_capturista INT)
BEGIN
    INSERT INTO referidos (nombres, apellido_paterno, apellido_materno, celular, capturista, fecha_captura)
    VALUES (p_nombres, p_apellido_paterno, p_apellido_materno, p_celular, p_capturista, NOW());
END$$

-- Los referidos capturados en el rango por usuarios de la sucursal.
CREATE OR REPLACE PROCEDURE sp_obtiene_referidos(IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_id_sucursales INT)
BEGIN
    SELECT r.id_referidos, r.nombres, r.apellido_paterno, r.apellido_materno, r.celular, r.fecha_captura
    FROM referidos r
    JOIN usuarios u ON u.id_usuario = r.capturista
    WHERE u.id_sucursales = p_id_sucursales
      AND r.fecha_captura BETWEEN p_fecha_inicio AND p_fecha_fin
    ORDER BY r.fecha_captura, r.id_referidos;
END$$

-- Capturas
-- Una captura nueva lleva la hora de la inserción, estatus 1 (pendiente) y ningún capturista.
CREATE OR REPLACE PROCEDURE sp_inserta_captura(
    IN p_folio VARCHAR(50), IN p_nombre VARCHAR(200), IN p_cuenta INT, IN p_producto_up VARCHAR(100),
    IN p_correo VARCHAR(150), IN p_celular VARCHAR(20), IN p_telefono_fijo VARCHAR(20),
    IN p_telefono_trabajo VARCHAR(20), IN p_costo VARCHAR(50), IN p_flag_actividad VARCHAR(50),
    IN p_banco_emisor VARCHAR(100), IN p_condicion_tdc_adicional VARCHAR(100),
    IN p_seg_revolvencia VARCHAR(100), IN p_saldo INT, IN p_propension VARCHAR(50), IN p_antiguedad INT,
    IN p_limite_credito INT, IN p_incremento INT, IN p_tipo_base VARCHAR(50), IN p_fecha_sanitizacion DATETIME)
BEGIN
    INSERT INTO capturas (folio, nombre, cuenta, producto_up, correo, celular, telefono_fijo,
                          telefono_trabajo, fecha_captura, costo, flag_actividad, banco_emisor,
                          condicion_tdc_adicional, seg_revolvencia, saldo, propension, antiguedad,
                          limite_credito, incremento, id_estatus, tipo_base, fecha_sanitizacion)
    VALUES (p_folio, p_nombre, p_cuenta, p_producto_up, p_correo, p_celular, p_telefono_fijo,
            p_telefono_trabajo, NOW(), p_costo, p_flag_actividad, p_banco_emisor,
            p_condicion_tdc_adicional, p_seg_revolvencia, p_saldo, p_propension, p_antiguedad,
            p_limite_credito, p_incremento, 1, p_tipo_base, p_fecha_sanitizacion);
END$$

-- p_tipo elige el campo con que se compara p_indicador: 1 folio, 2 nombre (contiene el texto),
-- 3 cuenta, 4 celular; otro valor no encuentra nada. Solo entran las capturas que ningún
-- capturista ha tomado o que tomó p_capturista.
CREATE OR REPLACE PROCEDURE sp_obtiene_capturas_capturista(IN p_indicador VARCHAR(200), IN p_tipo INT, IN p_capturista INT)
BEGIN
    SELECT c.id_captura, c.folio, c.nombre, c.cuenta, c.producto_up, c.correo, c.celular,
           c.telefono_fijo, c.telefono_trabajo, c.fecha_captura, c.costo, c.flag_actividad,
           c.banco_emisor, c.condicion_tdc_adicional, c.seg_revolvencia, c.saldo, c.propension,
           c.antiguedad, c.limite_credito, c.incremento, c.adicional, c.comentario, c.msi,
           c.agendado, c.id_estatus, c.tipo_base, c.fecha_sanitizacion, c.fecha_capturista,
           c.capturista, CONCAT_WS(' ', u.nombre, u.apellido_paterno, u.apellido_materno) AS nombre_capturista
    FROM capturas c
    LEFT JOIN usuarios u ON u.id_usuario = c.capturista
    WHERE (c.capturista IS NULL OR c.capturista = p_capturista)
      AND CASE p_tipo
              WHEN 1 THEN c.folio = p_indicador
              WHEN 2 THEN c.nombre LIKE CONCAT('%', p_indicador, '%')
              WHEN 3 THEN CAST(c.cuenta AS CHAR) = p_indicador
              WHEN 4 THEN c.celular = p_indicador
              ELSE FALSE
          END
    ORDER BY c.id_captura;
END$$

-- Escribe todos los campos de la captura; p_capturista = 0 la deja sin capturista.
CREATE OR REPLACE PROCEDURE sp_actualiza_captura(
    IN p_id_captura INT, IN p_folio VARCHAR(50), IN p_nombre VARCHAR(200), IN p_cuenta INT,
    IN p_producto_up VARCHAR(100), IN p_correo VARCHAR(150), IN p_celular VARCHAR(20),
    IN p_telefono_fijo VARCHAR(20), IN p_telefono_trabajo VARCHAR(20), IN p_costo VARCHAR(50),
    IN p_flag_actividad VARCHAR(50), IN p_banco_emisor VARCHAR(100),
    IN p_condicion_tdc_adicional VARCHAR(100), IN p_seg_revolvencia VARCHAR(100), IN p_saldo INT,
    IN p_propension VARCHAR(50), IN p_antiguedad INT, IN p_limite_credito INT, IN p_incremento INT,
    IN p_adicional INT, IN p_comentario VARCHAR(500), IN p_msi VARCHAR(50), IN p_agendado INT,
    IN p_id_estatus INT, IN p_tipo_base VARCHAR(50), IN p_fecha_capturista DATETIME, IN p_capturista INT)
BEGIN
    UPDATE capturas
    SET folio = p_folio, nombre = p_nombre, cuenta = p_cuenta, producto_up = p_producto_up,
        correo = p_correo, celular = p_celular, telefono_fijo = p_telefono_fijo,
        telefono_trabajo = p_telefono_trabajo, costo = p_costo, flag_actividad = p_flag_actividad,
        banco_emisor = p_banco_emisor, condicion_tdc_adicional = p_condicion_tdc_adicional,
        seg_revolvencia = p_seg_revolvencia, saldo = p_saldo, propension = p_propension,
        antiguedad = p_antiguedad, limite_credito = p_limite_credito, incremento = p_incremento,
        adicional = p_adicional, comentario = p_comentario, msi = p_msi, agendado = p_agendado,
        id_estatus = p_id_estatus, tipo_base = p_tipo_base, fecha_capturista = p_fecha_capturista,
        capturista = NULLIF(p_capturista, 0)
    WHERE id_captura = p_id_captura;
END$$

-- Reportes
-- Filas comunes de los reportes de capturas: las capturas con fecha_captura en
-- [p_fecha_inicio, p_fecha_fin], con nombres en lugar de ids; capturista y validador son los
-- nombres completos de esos usuarios. Un filtro en NULL no se aplica: p_id_sucursales (sucursal
-- del capturista), p_capturista, p_id_estatus; p_con_validador = 1 deja las que un validador tomó y
-- p_procesadas = 1 las que procesó (fecha_validador puesta). producto_capturista y
-- producto_validador son el último producto que cada uno registró para la captura.
CREATE OR REPLACE PROCEDURE sp_reporte_capturas_filas(
    IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_id_sucursales INT, IN p_capturista INT,
    IN p_id_estatus INT, IN p_con_validador INT, IN p_procesadas INT)
BEGIN
    SELECT c.nombres, c.apellido_paterno, c.apellido_materno, c.fecha_nacimiento, c.rfc, c.correo,
           c.celular, c.telefono_fijo, c.telefono_trabajo, ec.nombre AS estado_civil,
           ge.nombre AS grado_estudios, c.lugar_nacimiento, c.calle, c.numero_exterior,
           c.numero_interior, c.colonia, e.nombre AS estado, c.localidad, c.codigo_postal,
           b.nombre AS banco, c.referencia_tdc, c.referencia_credito_hipotecario,
           c.referencia_credito_auto, p.nombre AS producto, c.referencia,
           CONCAT_WS(' ', uc.nombre, uc.apellido_paterno, uc.apellido_materno) AS capturista,
           CONCAT_WS(' ', uv.nombre, uv.apellido_paterno, uv.apellido_materno) AS validador,
           c.ingreso_mensual, c.referencia_dratarel, es.nombre AS estatus, c.folio_fico, c.tipo_base,
           c.fecha_captura, c.fecha_sanitizacion, c.pendiente, c.comentarios,
           al.nombre AS actividad_laboral, c.codigo_postal_laboral, c.dependientes_economicos,
           c.fecha_capturista, c.fecha_validador, c.adicional, c.asistencia,
           (SELECT pr.nombre FROM captura_productos cp JOIN productos pr ON pr.id_productos = cp.producto
            WHERE cp.captura = c.id_captura AND cp.usuario = c.capturista
            ORDER BY cp.fecha DESC LIMIT 1) AS producto_capturista,
           (SELECT pr.nombre FROM captura_productos cp JOIN productos pr ON pr.id_productos = cp.producto
            WHERE cp.captura = c.id_captura AND cp.usuario = c.validador
            ORDER BY cp.fecha DESC LIMIT 1) AS producto_validador,
           s.nombre_sucursal
    FROM capturas c
    LEFT JOIN usuarios uc ON uc.id_usuario = c.capturista
    LEFT JOIN usuarios uv ON uv.id_usuario = c.validador
    LEFT JOIN sucursales s ON s.id_sucursales = uc.id_sucursales
    LEFT JOIN estado_civil ec ON ec.id_estado_civil = c.id_estado_civil
    LEFT JOIN grado_estudios ge ON ge.id_grado_estudios = c.id_grado_estudios
    LEFT JOIN estados e ON e.id_estados = c.id_estados
    LEFT JOIN bancos b ON b.id_bancos = c.id_bancos
    LEFT JOIN productos p ON p.id_productos = c.id_productos
    LEFT JOIN estatus es ON es.id_estatus = c.id_estatus
    LEFT JOIN actividades_laborales al ON al.id_actividad_laboral = c.id_actividad_laboral
    WHERE c.fecha_captura BETWEEN p_fecha_inicio AND p_fecha_fin
      AND (p_id_sucursales IS NULL OR uc.id_sucursales = p_id_sucursales)
      AND (p_capturista IS NULL OR c.capturista = p_capturista)
      AND (p_id_estatus IS NULL OR c.id_estatus = p_id_estatus)
      AND (p_con_validador = 0 OR c.validador IS NOT NULL)
      AND (p_procesadas = 0 OR c.fecha_validador IS NOT NULL)
    ORDER BY c.fecha_captura, c.id_captura;
END$$

-- Las capturas de los capturistas de la sucursal.
CREATE OR REPLACE PROCEDURE sp_reporte_captura_dratarel(IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_id_sucursales INT)
BEGIN
    CALL sp_reporte_capturas_filas(p_fecha_inicio, p_fecha_fin, p_id_sucursales, NULL, NULL, 0, 0);
END$$

-- Las capturas del capturista, de cualquier sucursal.
CREATE OR REPLACE PROCEDURE sp_reporte_captura(IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_capturista INT)
BEGIN
    CALL sp_reporte_capturas_filas(p_fecha_inicio, p_fecha_fin, NULL, p_capturista, NULL, 0, 0);
END$$

-- Las capturas pendientes (estatus 1) de la sucursal.
CREATE OR REPLACE PROCEDURE sp_reporte_pendientes(IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_id_sucursales INT)
BEGIN
    CALL sp_reporte_capturas_filas(p_fecha_inicio, p_fecha_fin, p_id_sucursales, NULL, 1, 0, 0);
END$$

-- De las pendientes de la sucursal, las que un validador ya tomó.
CREATE OR REPLACE PROCEDURE sp_reporte_pendientes_ejecutivo(IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_id_sucursales INT)
BEGIN
    CALL sp_reporte_capturas_filas(p_fecha_inicio, p_fecha_fin, p_id_sucursales, NULL, 1, 1, 0);
END$$

-- Las capturas de la sucursal que un validador procesó (fecha_validador puesta).
CREATE OR REPLACE PROCEDURE sp_reporte_procesadas(IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_id_sucursales INT)
BEGIN
    CALL sp_reporte_capturas_filas(p_fecha_inicio, p_fecha_fin, p_id_sucursales, NULL, NULL, 0, 1);
END$$

-- Las capturas aprobadas (estatus 3) de la sucursal.
CREATE OR REPLACE PROCEDURE sp_reporte_aprobadas(IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_id_sucursales INT)
BEGIN
    CALL sp_reporte_capturas_filas(p_fecha_inicio, p_fecha_fin, p_id_sucursales, NULL, 3, 0, 0);
END$$

-- Minutos promedio de fecha_captura a fecha_capturista en las capturas de la sucursal en el rango;
-- NULL si no hay ninguna.
CREATE OR REPLACE PROCEDURE sp_promedio_autenticacion(IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_id_sucursales INT)
BEGIN
    SELECT AVG(TIMESTAMPDIFF(SECOND, c.fecha_captura, c.fecha_capturista)) / 60 AS promedio
    FROM capturas c
    JOIN usuarios u ON u.id_usuario = c.capturista
    WHERE u.id_sucursales = p_id_sucursales
      AND c.fecha_captura BETWEEN p_fecha_inicio AND p_fecha_fin;
END$$

-- Minutos promedio de fecha_capturista a fecha_validador en las aprobadas (estatus 3) de la
-- sucursal en el rango; NULL si no hay ninguna.
CREATE OR REPLACE PROCEDURE sp_promedio_aprobacion(IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_id_sucursales INT)
BEGIN
    SELECT AVG(TIMESTAMPDIFF(SECOND, c.fecha_capturista, c.fecha_validador)) / 60 AS promedio
    FROM capturas c
    JOIN usuarios u ON u.id_usuario = c.capturista
    WHERE u.id_sucursales = p_id_sucursales
      AND c.id_estatus = 3
      AND c.fecha_captura BETWEEN p_fecha_inicio AND p_fecha_fin;
END$$

-- Conversiones: por cada captura de la sucursal en el rango, el último producto que registró su
-- capturista y cuándo, y el último que registró su validador y cuándo.
CREATE OR REPLACE PROCEDURE sp_reporte_captura_productos(IN p_fecha_inicio DATETIME, IN p_fecha_fin DATETIME, IN p_id_sucursales INT)
BEGIN
    SELECT c.folio_fico,
           CONCAT_WS(' ', uc.nombre, uc.apellido_paterno, uc.apellido_materno) AS capturista,
           pc.nombre AS producto_capturista, cpc.fecha AS fecha_capturista,
           CONCAT_WS(' ', uv.nombre, uv.apellido_paterno, uv.apellido_materno) AS validador,
           pv.nombre AS producto_validador, cpv.fecha AS fecha_validador,
           es.nombre AS estatus, s.nombre_sucursal, c.tipo_base, c.referencia_dratarel
    FROM capturas c
    JOIN usuarios uc ON uc.id_usuario = c.capturista
    JOIN sucursales s ON s.id_sucursales = uc.id_sucursales
    LEFT JOIN usuarios uv ON uv.id_usuario = c.validador
    LEFT JOIN estatus es ON es.id_estatus = c.id_estatus
    LEFT JOIN captura_productos cpc ON cpc.id_captura_productos =
        (SELECT cp.id_captura_productos FROM captura_productos cp
         WHERE cp.captura = c.id_captura AND cp.usuario = c.capturista ORDER BY cp.fecha DESC LIMIT 1)
    LEFT JOIN productos pc ON pc.id_productos = cpc.producto
    LEFT JOIN captura_productos cpv ON cpv.id_captura_productos =
        (SELECT cp.id_captura_productos FROM captura_productos cp
         WHERE cp.captura = c.id_captura AND cp.usuario = c.validador ORDER BY cp.fecha DESC LIMIT 1)
    LEFT JOIN productos pv ON pv.id_productos = cpv.producto
    WHERE uc.id_sucursales = p_id_sucursales
      AND c.fecha_captura BETWEEN p_fecha_inicio AND p_fecha_fin
    ORDER BY c.fecha_captura, c.id_captura;
END$$

DELIMITER ;
